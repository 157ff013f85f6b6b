/*
 * Holds what a push about a benefit needs: the client id, their notification token and language,
 * and the benefit's name in both languages.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.BenefitModels
{
    public class BenefitPushNotificationView
    {
        public int ClientId { get; set; }
        public string NotificationToken { get; set; }
        public ServiceLanguage Language { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
    }
}

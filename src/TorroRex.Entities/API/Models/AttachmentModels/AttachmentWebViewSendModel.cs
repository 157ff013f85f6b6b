/*
 * A file URL paired with its attachment category and language.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.AttachmentModels
{
    public class AttachmentWebViewSendModel
    {
        public string Url { get; set; }
        public AttachmentCategory Category { get; set; }
        public ServiceLanguage Language { get; set; }
    }
}

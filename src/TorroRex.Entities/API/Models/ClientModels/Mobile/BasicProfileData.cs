using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.ClientModels.Mobile
{
    public class BasicProfileData
    {
        public int Id { get; set; }
        public string PhoneNumber { get; set; }
        public ClientStatus Status { get; set; }
    }
}

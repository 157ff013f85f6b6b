/*
 * A device token for a client, with device type, app version, language and a deleted flag;
 * ClientId may be null.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class ClientDeviceDetails
    {
        public int Id { get; set; }
        public int? ClientId { get; set; }
        public string Token { get; set; }
        public DeviceType DeviceType { get; set; }
        public string CurrentVersion { get; set; }
        public bool IsDeleted { get; set; }

        public ServiceLanguage Language { get; set; }
    }
}

/*
 * Incoming device registration data; unlike the DTO it has no Id, and ClientId may be null.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.ClientDeviceDetailsModels
{
    public class ClientDeviceDetailsRequest
    {
        public int? ClientId { get; set; }
        public string Token { get; set; }
        public DeviceType DeviceType { get; set; }
        public string CurrentVersion { get; set; }
    }
}

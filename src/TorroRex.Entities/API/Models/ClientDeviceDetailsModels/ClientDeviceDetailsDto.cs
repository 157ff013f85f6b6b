/*
 * Carries a stored device registration (push token, device type, app version and optional client
 * id) as a transfer object, either filled from a ClientDeviceDetails record or left empty.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.ClientDeviceDetailsModels
{
    public class ClientDeviceDetailsDto
    {
        public int Id { get; set; }
        public int? ClientId { get; set; }
        public string Token { get; set; }
        public DeviceType DeviceType { get; set; }
        public string CurrentVersion { get; set; }

        public ClientDeviceDetailsDto()
        {
        }

        /// <summary>
        /// Copies each field one to one; ClientId stays null when the stored record has no client,
        /// and a null details argument throws.
        /// </summary>
        public ClientDeviceDetailsDto(ClientDeviceDetails details)
        {
            Id = details.Id;
            ClientId = details.ClientId;
            Token = details.Token;
            DeviceType = details.DeviceType;
            CurrentVersion = details.CurrentVersion;
        }
    }
}

/*
 * Input for creating an eSIM installation instruction: English and Arabic text for one device
 * type.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.ESimInstallationInstructionModels
{
    public class CreateESimInstallationInstructionRequestDTO
    {
        public string TextEN { get; set; }
        public string TextAR { get; set; }
        public DeviceType DeviceType { get; set; }
    }
}

/*
 * Input for editing an existing eSIM installation instruction, identified by Id, with new
 * bilingual text and a device type.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.ESimInstallationInstructionModels
{
    public class UpdateESimInstallationInstructionRequestDTO
    {
        public int Id { get; set; }
        public string TextEN { get; set; }
        public string TextAR { get; set; }
        public DeviceType DeviceType { get; set; }
    }
}

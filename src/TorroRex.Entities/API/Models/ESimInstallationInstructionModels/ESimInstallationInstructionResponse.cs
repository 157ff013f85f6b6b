/*
 * Response shape for an eSIM installation instruction, either created empty or copied field by
 * field from the database entity.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.ESimInstallationInstructionModels
{
    public class ESimInstallationInstructionResponse
    {
        public int Id { get; set; }
        public string TextEN { get; set; }
        public string TextAR { get; set; }
        public DeviceType DeviceType { get; set; }

        public ESimInstallationInstructionResponse()
        {
        }

        /// <summary>
        /// Expects a non-null entity; passing null throws on the first field read.
        /// </summary>
        public ESimInstallationInstructionResponse(ESimInstallationInstruction e)
        {
            Id = e.Id;
            TextEN = e.TextEN;
            TextAR = e.TextAR;
            DeviceType = e.DeviceType;
        }
    }
}

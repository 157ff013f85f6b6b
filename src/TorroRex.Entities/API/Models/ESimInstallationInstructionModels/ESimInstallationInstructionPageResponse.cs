/*
 * Returns the eSIM installation instructions as a single text value.
 */
namespace TorroRex.Entities.API.Models.ESimInstallationInstructionModels
{
    public class ESimInstallationInstructionPageResponse
    {
        public string InstallationInstructions { get; set; }
    }
}

namespace TorroRex.Entities.API.Models.ESimInstallationInstructionModels
{
    public class ESimInstallationInstructionPageResponse
    {
    }
}

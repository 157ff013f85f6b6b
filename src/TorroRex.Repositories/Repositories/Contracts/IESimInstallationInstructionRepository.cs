namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IESimInstallationInstructionRepository
    {
    }
}

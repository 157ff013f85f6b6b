namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IInternatationalTransferRepository
    {
    }
}

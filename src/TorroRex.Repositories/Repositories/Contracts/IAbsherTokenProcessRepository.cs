namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IAbsherTokenProcessRepository
    {
    }
}

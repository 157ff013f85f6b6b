namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface ISimCardRepository
    {
    }
}

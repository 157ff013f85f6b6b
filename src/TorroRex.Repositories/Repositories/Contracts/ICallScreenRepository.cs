namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface ICallScreenRepository
    {
    }
}

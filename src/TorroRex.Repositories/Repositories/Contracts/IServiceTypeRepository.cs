namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IServiceTypeRepository
    {
    }
}

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IRoamingDetailsRepository
    {
    }
}

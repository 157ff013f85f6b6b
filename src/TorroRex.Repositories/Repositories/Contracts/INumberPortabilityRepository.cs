namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface INumberPortabilityRepository
    {
    }
}

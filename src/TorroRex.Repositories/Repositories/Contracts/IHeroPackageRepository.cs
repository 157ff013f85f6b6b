namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IHeroPackageRepository
    {
    }
}

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IFreeUnitRepository
    {
    }
}

namespace TorroRex.Repositories.Repositories.Contracts.Plans
{
    public interface IPlanTagRepository
    {
    }
}

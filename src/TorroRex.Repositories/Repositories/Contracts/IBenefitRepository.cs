namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IBenefitRepository
    {
    }
}

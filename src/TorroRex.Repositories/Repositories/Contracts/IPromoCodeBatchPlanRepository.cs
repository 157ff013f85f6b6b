namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IPromoCodeBatchPlanRepository
    {
    }
}

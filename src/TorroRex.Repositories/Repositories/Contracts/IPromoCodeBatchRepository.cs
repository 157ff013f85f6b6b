namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IPromoCodeBatchRepository
    {
    }
}

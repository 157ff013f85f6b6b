namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IAcquisitionPromoCodeLogRepository
    {
    }
}

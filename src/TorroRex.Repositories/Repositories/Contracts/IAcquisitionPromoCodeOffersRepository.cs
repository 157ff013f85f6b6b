namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IAcquisitionPromoCodeOffersRepository
    {
    }
}

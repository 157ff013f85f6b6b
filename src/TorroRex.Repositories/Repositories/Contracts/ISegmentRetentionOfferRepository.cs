namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface ISegmentRetentionOfferRepository
    {
    }
}

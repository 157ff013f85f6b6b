namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IReferralCodeLogRepository
    {
    }
}

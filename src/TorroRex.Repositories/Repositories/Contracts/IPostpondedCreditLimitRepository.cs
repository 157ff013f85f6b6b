namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IPostpondedCreditLimitRepository
    {
    }
}

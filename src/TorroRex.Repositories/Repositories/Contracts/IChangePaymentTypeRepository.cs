namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IChangePaymentTypeRepository
    {
    }
}

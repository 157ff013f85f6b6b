using System.Threading.Tasks;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IDeliveryOrderDetailsRepository
    {
        Task DeleteByOrderId(int orderId);
    }
}

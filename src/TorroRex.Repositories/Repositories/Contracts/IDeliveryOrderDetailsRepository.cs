using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IDeliveryOrderDetailsRepository : IBaseRepository<DeliveryOrderDetails>
    {
        Task<DeliveryOrderDetails> GetByOrderId(int orderId);
    }
}

/*
 * Adds two DeliveryOrderDetails operations keyed by integer order id: a delete and a single-record
 * lookup.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;
using System.Threading.Tasks;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IDeliveryOrderDetailsRepository : IBaseRepository<DeliveryOrderDetails>
    {
        Task DeleteByOrderId(int orderId);

        Task<DeliveryOrderDetails> GetByOrderId(int orderId);
    }
}

using TorroRex.Entities.Enums;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IOtoOrderRepository : IBaseRepository<OtoOrder>
    {
        Task<OtoOrder> GetOrder(int id);
        Task<OtoOrder> GetByOtoOrderId(string otoOrderId);

        Task UpdateOrderPaymentStatus(string otoOrderId, DeliveryPaymentStatus paymentStatus);
    }
}

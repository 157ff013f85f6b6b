using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IOtoOrderRepository : IBaseRepository<OtoOrder>
    {
        Task<OtoOrder> GetOrder(int id);
        Task<OtoOrder> GetByOtoOrderId(string otoOrderId);
        Task<OtoOrder> GetOrder(int clientId, string msisdn);
    }
}

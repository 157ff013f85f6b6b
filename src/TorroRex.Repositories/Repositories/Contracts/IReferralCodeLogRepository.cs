using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IReferralCodeLogRepository : IBaseRepository<ReferralCodeLog>
    {
        Task<ReferralCodeLog> Get(int orderId, int status);
    }
}

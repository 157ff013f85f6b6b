using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IAcquisitionPromoCodeLogRepository : IBaseRepository<AcquisitionPromoCodeLog>
    {
        Task<AcquisitionPromoCodeLog> Get(int orderId, int status);
    }
}

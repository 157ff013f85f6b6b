/*
 * Stores PortInRequest records, an API model type, and adds a lookup for a client's latest request
 * and an existence check by msisdn.
 */
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Portability;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface INumberPortabilityRepository : IBaseRepository<PortInRequest>
    {
        Task<PortInRequest> GetLatestOrder(int clientId);

        Task<bool> PortingForNumberExists(string msisdn);
    }
}

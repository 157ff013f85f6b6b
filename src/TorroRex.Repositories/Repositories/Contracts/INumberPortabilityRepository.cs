using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Portability;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface INumberPortabilityRepository
    {
        Task<PortInRequest> GetLatestOrder(int clientId);
    }
}

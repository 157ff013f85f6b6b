using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IClientAddressRepository : IBaseRepository<ClientAddress>
    {
        Task<ClientAddress> GetLatestAddress(int clientId);
    }
}

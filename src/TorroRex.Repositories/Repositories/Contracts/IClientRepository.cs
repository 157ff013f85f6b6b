using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IClientRepository : IBaseRepository<Client>
    {
        Task<Client> GetByPhoneNumber(string phoneNumber);
        Task<Client> Get(int id);

        Task<Client> GetClientByEmail(string email);

        Task<Client> GetClientProfileInfo(int clientId);
    }
}

using System.Threading.Tasks;
using TorroRex.Common.Extensions;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class ClientRepository : BaseRepository<Client>, IClientRepository
    {
        public ClientRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        // Any form of the number ("+9665…", "05…", "5…") finds the client.
        public Task<Client> GetByPhoneNumber(string phoneNumber)
        {
            return _dataStore.QueryFirstOrDefault<Client>("SELECT * FROM `Client` WHERE `PhoneNumber` = @phoneNumber ORDER BY `Id` DESC LIMIT 1", new { phoneNumber = phoneNumber.RemoveCountryCode() });
        }

        public Task<Client> Get(int id)
        {
            return Find(id);
        }

        public Task<Client> GetClientByEmail(string email)
        {
            return _dataStore.QueryFirstOrDefault<Client>("SELECT * FROM `Client` WHERE `Email` = @email ORDER BY `Id` DESC LIMIT 1", new { email });
        }

        public Task<Client> GetClientProfileInfo(int clientId)
        {
            return Find(clientId);
        }
    }
}

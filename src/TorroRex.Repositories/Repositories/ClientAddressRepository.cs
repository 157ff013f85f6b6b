using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class ClientAddressRepository : BaseRepository<ClientAddress>, IClientAddressRepository
    {
        public ClientAddressRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<ClientAddress> GetLatestAddress(int clientId)
        {
            return _dataStore.QueryFirstOrDefault<ClientAddress>("SELECT * FROM `ClientAddress` WHERE `ClientId` = @clientId ORDER BY `Id` DESC LIMIT 1", new { clientId });
        }
    }
}

/*
 * Stores the push tokens of client devices, with soft delete through IsDeleted. Lookups by client
 * or across all clients skip deleted rows. Lookup by token does not, and deleting by token flags
 * every row that shares the token.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class ClientDeviceDetailsRepository : BaseRepository<ClientDeviceDetails>, IClientDeviceDetailsRepository
    {
        public ClientDeviceDetailsRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<ClientDeviceDetails>> GetByClientId(int clientId)
        {
            return _dataStore.Query<ClientDeviceDetails>("SELECT * FROM `ClientDeviceDetails` WHERE `ClientId` = @clientId AND `IsDeleted` = 0", new { clientId });
        }

        public Task<IEnumerable<ClientDeviceDetails>> GetAllClientDeviceDetails()
        {
            // Returns every live device row across all clients, unordered.
            return _dataStore.Query<ClientDeviceDetails>("SELECT * FROM `ClientDeviceDetails` WHERE `IsDeleted` = 0");
        }

        public Task<ClientDeviceDetails> GetByToken(string token)
        {
            // Deleted rows are not filtered here, so a token that was already deleted is still
            // found. The newest Id wins.
            return _dataStore.QueryFirstOrDefault<ClientDeviceDetails>("SELECT * FROM `ClientDeviceDetails` WHERE `Token` = @token ORDER BY `Id` DESC LIMIT 1", new { token });
        }

        public async Task<bool> DeleteByToken(ClientDeviceDetails record)
        {
            // Only record.Token is used, and every row with that token is flagged. The result is
            // true when at least one row changed.
            return await _dataStore.Execute("UPDATE `ClientDeviceDetails` SET `IsDeleted` = 1 WHERE `Token` = @Token", new { record.Token }) > 0;
        }
    }
}

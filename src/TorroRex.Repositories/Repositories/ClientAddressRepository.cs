/*
 * Manages a client's addresses, which are soft-deleted through the IsDeleted flag. Each client can
 * have addresses marked IsDefault, used as shipping addresses, and IsNationalAddress. Reads filter
 * out deleted rows except GetLatestAddress. Changing the shipping address is done by callers in
 * two steps: read the current defaults with GetShippingAddresses, clear them with
 * ResetShippingAddress, then set the new one.
 */
using System.Collections.Generic;
using System.Linq;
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

        public Task<ClientAddress> Get(int clientId, int id)
        {
            // Both ClientId and Id must match, so an id that belongs to another client returns
            // null.
            return _dataStore.QueryFirstOrDefault<ClientAddress>("SELECT * FROM `ClientAddress` WHERE `ClientId` = @clientId AND `Id` = @id AND `IsDeleted` = 0", new { clientId, id });
        }

        public Task<ClientAddress> Get(int clientId, string name)
        {
            // Matching is on exact Name within one client. With duplicate names, which row comes
            // back is not fixed.
            return _dataStore.QueryFirstOrDefault<ClientAddress>("SELECT * FROM `ClientAddress` WHERE `ClientId` = @clientId AND `Name` = @name AND `IsDeleted` = 0 LIMIT 1", new { clientId, name });
        }

        public Task<IEnumerable<ClientAddress>> GetAll(int clientId)
        {
            return _dataStore.Query<ClientAddress>("SELECT * FROM `ClientAddress` WHERE `ClientId` = @clientId AND `IsDeleted` = 0 ORDER BY `Id`", new { clientId });
        }

        public Task<ClientAddress> GetShippingAddress(int clientId)
        {
            // More than one row can carry IsDefault = 1. This picks the one with the highest Id.
            return _dataStore.QueryFirstOrDefault<ClientAddress>("SELECT * FROM `ClientAddress` WHERE `ClientId` = @clientId AND `IsDefault` = 1 AND `IsDeleted` = 0 ORDER BY `Id` DESC LIMIT 1", new { clientId });
        }

        public Task<IEnumerable<ClientAddress>> GetShippingAddresses(int clientId)
        {
            // All default rows are returned, so a caller can find and clear several at once.
            return _dataStore.Query<ClientAddress>("SELECT * FROM `ClientAddress` WHERE `ClientId` = @clientId AND `IsDefault` = 1 AND `IsDeleted` = 0", new { clientId });
        }

        public Task<IEnumerable<ClientAddress>> GetNationalAddresses(int clientId)
        {
            return _dataStore.Query<ClientAddress>("SELECT * FROM `ClientAddress` WHERE `ClientId` = @clientId AND `IsNationalAddress` = 1 AND `IsDeleted` = 0", new { clientId });
        }

        public Task ResetShippingAddress(IEnumerable<ClientAddress> addresses)
        {
            // Only the ids are used. The rows are updated whoever their client is, and a null list
            // throws from Select before any query runs.
            return _dataStore.Execute("UPDATE `ClientAddress` SET `IsDefault` = 0 WHERE `Id` IN @ids", new { ids = addresses.Select(a => a.Id).ToList() });
        }

        public Task<ClientAddress> GetLatestAddress(int clientId)
        {
            // This read has no IsDeleted filter, so it can return a deleted address, for example
            // the row just inserted and then soft-deleted.
            return _dataStore.QueryFirstOrDefault<ClientAddress>("SELECT * FROM `ClientAddress` WHERE `ClientId` = @clientId ORDER BY `Id` DESC LIMIT 1", new { clientId });
        }

        public Task<ClientAddress> GetNationalAddress(int clientId)
        {
            // If several national addresses exist, the newest by Id wins.
            return _dataStore.QueryFirstOrDefault<ClientAddress>("SELECT * FROM `ClientAddress` WHERE `ClientId` = @clientId AND `IsNationalAddress` = 1 AND `IsDeleted` = 0 ORDER BY `Id` DESC LIMIT 1", new { clientId });
        }
    }
}

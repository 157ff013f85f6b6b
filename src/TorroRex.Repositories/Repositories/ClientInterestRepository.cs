/*
 * Links clients to interests. It builds a view of every interest with a selected flag for one
 * client, and reads or deletes the client's link rows.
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
    public class ClientInterestRepository : BaseRepository<ClientInterest>, IClientInterestRepository
    {
        public ClientInterestRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<ClientInterestView>> GetClientInterestsView(int clientId)
        {
            // The ClientId test sits in the ON clause, so interests the client has not picked
            // still appear with IsSelected false. In WHERE it would drop them.
            return _dataStore.Query<ClientInterestView>("SELECT i.`Id` AS `InterestId`, i.`NameEN`, i.`NameAR`, i.`ImageEN`, i.`ImageAR`, (ci.`Id` IS NOT NULL) AS `IsSelected` FROM `Interest` i LEFT JOIN `ClientInterest` ci ON ci.`InterestId` = i.`Id` AND ci.`ClientId` = @clientId ORDER BY i.`Id`", new { clientId });
        }

        public Task<IEnumerable<ClientInterest>> GetClientsInterests(int clientId)
        {
            return _dataStore.Query<ClientInterest>("SELECT * FROM `ClientInterest` WHERE `ClientId` = @clientId", new { clientId });
        }

        public async Task Delete(IEnumerable<ClientInterest> clientInterests)
        {
            // Deletion is by link Id, so these must be rows already read from the table.
            var ids = clientInterests.Select(c => c.Id).ToList();
            // An empty list skips the query entirely instead of sending an empty IN list.
            if (ids.Count > 0)
            {
                await _dataStore.Execute("DELETE FROM `ClientInterest` WHERE `Id` IN @ids", new { ids });
            }
        }

        public Task DeleteByClient(int clientId)
        {
            return _dataStore.Execute("DELETE FROM `ClientInterest` WHERE `ClientId` = @clientId", new { clientId });
        }
    }
}

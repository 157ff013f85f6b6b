/*
 * Looks up links between a primary client and its secondary lines, by either client id or by the
 * secondary number. Every query skips rows with IsDeleted set, so a removed link is never returned
 * and re-adding a pair creates a new live row.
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
    public class SecondaryLineRepository : BaseRepository<SecondaryLine>, ISecondaryLineRepository
    {
        public SecondaryLineRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        /// <summary>
        /// If the same pair has more than one live row, the highest Id wins.
        /// </summary>
        public Task<SecondaryLine> Get(int primaryClientId, int secondaryClientId)
        {
            return _dataStore.QueryFirstOrDefault<SecondaryLine>("SELECT * FROM `SecondaryLine` WHERE `PrimaryClientId` = @primaryClientId AND `SecondaryClientId` = @secondaryClientId AND `IsDeleted` = 0 ORDER BY `Id` DESC LIMIT 1", new { primaryClientId, secondaryClientId });
        }

        /// <summary>
        /// Returns every live secondary line under this primary client, unordered.
        /// </summary>
        public Task<IEnumerable<SecondaryLine>> GetByPrimaryClient(int primaryClientId)
        {
            return _dataStore.Query<SecondaryLine>("SELECT * FROM `SecondaryLine` WHERE `PrimaryClientId` = @primaryClientId AND `IsDeleted` = 0", new { primaryClientId });
        }

        /// <summary>
        /// A client can be the secondary of more than one primary, so this returns a list.
        /// </summary>
        public Task<IEnumerable<SecondaryLine>> GetBySecondaryClient(int secondaryClientId)
        {
            return _dataStore.Query<SecondaryLine>("SELECT * FROM `SecondaryLine` WHERE `SecondaryClientId` = @secondaryClientId AND `IsDeleted` = 0", new { secondaryClientId });
        }

        /// <summary>
        /// Returns every live row for the number, which can span several primary clients.
        /// </summary>
        public Task<IEnumerable<SecondaryLine>> GetBySecondaryMSISDN(string msisdn)
        {
            return _dataStore.Query<SecondaryLine>("SELECT * FROM `SecondaryLine` WHERE `SecondaryMSISDN` = @msisdn AND `IsDeleted` = 0", new { msisdn });
        }

        /// <summary>
        /// There is no ORDER BY here, so if several live rows match, which one comes back is up to
        /// the database.
        /// </summary>
        public Task<SecondaryLine> GetByMSISDN(int primaryClientId, string msisdn)
        {
            return _dataStore.QueryFirstOrDefault<SecondaryLine>("SELECT * FROM `SecondaryLine` WHERE `PrimaryClientId` = @primaryClientId AND `SecondaryMSISDN` = @msisdn AND `IsDeleted` = 0 LIMIT 1", new { primaryClientId, msisdn });
        }
    }
}

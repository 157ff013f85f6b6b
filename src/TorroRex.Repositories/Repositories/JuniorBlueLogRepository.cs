/*
 * Reads the junior line log, where each row ties a junior number to a parent, by number and by
 * client id, and carries a flow status. Single-row lookups return the newest match by Id. List
 * lookups either exclude one status or take all rows of a parent. Enum and key values are bound as
 * query parameters rather than spliced into the SQL.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class JuniorBlueLogRepository : BaseRepository<JuniorBlueLog>, IJuniorBlueLogRepository
    {
        public JuniorBlueLogRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<JuniorBlueLog> GetByJuniorMsisdn(string juniorMsisdn)
        {
            return _dataStore.QueryFirstOrDefault<JuniorBlueLog>("SELECT * FROM `JuniorBlueLog` WHERE `JuniorMsisdn` = @juniorMsisdn ORDER BY `Id` DESC LIMIT 1", new { juniorMsisdn });
        }

        /// <summary>
        /// Only a row in exactly this status counts, and of several such rows the newest by Id is
        /// returned.
        /// </summary>
        public Task<JuniorBlueLog> GetByParentMSDIDN(string parentMsisdn, BlueFlowStatus status)
        {
            return _dataStore.QueryFirstOrDefault<JuniorBlueLog>("SELECT * FROM `JuniorBlueLog` WHERE `ParentMsisdn` = @parentMsisdn AND `Status` = @status ORDER BY `Id` DESC LIMIT 1", new { parentMsisdn, status });
        }

        /// <summary>
        /// Returns every row of the parent number whose status differs from the given one, in no
        /// set order because the query has no ORDER BY.
        /// </summary>
        public Task<IEnumerable<JuniorBlueLog>> GetJuniorListNotStatus(string parentMsisdn, BlueFlowStatus status)
        {
            return _dataStore.Query<JuniorBlueLog>("SELECT * FROM `JuniorBlueLog` WHERE `ParentMsisdn` = @parentMsisdn AND `Status` <> @status", new { parentMsisdn, status });
        }

        /// <summary>
        /// Applies the same filter as the number overload, keyed on the parent's client id instead
        /// of the parent number.
        /// </summary>
        public Task<IEnumerable<JuniorBlueLog>> GetJuniorListNotStatus(int parentClientId, BlueFlowStatus status)
        {
            return _dataStore.Query<JuniorBlueLog>("SELECT * FROM `JuniorBlueLog` WHERE `ParentClienId` = @parentClientId AND `Status` <> @status", new { parentClientId, status });
        }

        /// <summary>
        /// Returns rows of every parent, oldest first, leaving out only the given status.
        /// </summary>
        public Task<IEnumerable<JuniorBlueLog>> ExcludeStatus(BlueFlowStatus status)
        {
            return _dataStore.Query<JuniorBlueLog>("SELECT * FROM `JuniorBlueLog` WHERE `Status` <> @status ORDER BY `Id`", new { status });
        }

        public Task<IEnumerable<JuniorBlueLog>> GetByParentMsisdn(string parentMsisdn)
        {
            return _dataStore.Query<JuniorBlueLog>("SELECT * FROM `JuniorBlueLog` WHERE `ParentMsisdn` = @parentMsisdn ORDER BY `Id`", new { parentMsisdn });
        }

        public Task<JuniorBlueLog> GetByOrderId(int orderId)
        {
            // Of several log rows for one order, the newest by Id is returned.
            return _dataStore.QueryFirstOrDefault<JuniorBlueLog>("SELECT * FROM `JuniorBlueLog` WHERE `OrderId` = @orderId ORDER BY `Id` DESC LIMIT 1", new { orderId });
        }
    }
}

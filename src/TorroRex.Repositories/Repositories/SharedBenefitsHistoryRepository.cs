/*
 * Reads the history of benefits a client has shared. It covers one offering within a period, one
 * transferee number within a time window, and a paged list searchable by nickname with matching
 * totals. The list and its totals both use HISTORY_FILTER and the Arguments helper, so they see
 * the same rows. Changing the filter for one without the other would make page counts disagree
 * with the list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class SharedBenefitsHistoryRepository : BaseRepository<SharedBenefitsHistory>, ISharedBenefitsHistoryRepository
    {
        private const string HISTORY_FILTER = " WHERE `ClientId` = @ClientId AND (@NickName IS NULL OR `TransfereeNickName` LIKE CONCAT('%', @NickName, '%'))";

        public SharedBenefitsHistoryRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        // What a client shared from one offering within the current plan period.
        public Task<IEnumerable<SharedBenefitsHistory>> GetBenefitHistory(string offeringId, int clientId, DateTime effectiveDate, DateTime expiryDate)
        {
            // Both date bounds are inclusive, so a row added exactly at expiryDate is counted.
            return _dataStore.Query<SharedBenefitsHistory>(
                "SELECT * FROM `SharedBenefitsHistory` WHERE `OfferingId` = @offeringId AND `ClientId` = @clientId"
                + " AND `AddedDate` >= @effectiveDate AND `AddedDate` <= @expiryDate ORDER BY `Id`",
                new { offeringId, clientId, effectiveDate, expiryDate });
        }

        public Task<IEnumerable<SharedBenefitsHistory>> GetsharedBenefitsview(SharedBenefitsHistoryParameters parameters)
        {
            var sql = "SELECT * FROM `SharedBenefitsHistory`" + HISTORY_FILTER + " ORDER BY `AddedDate` DESC, `Id` DESC";
            // A PerPage of 0 or less returns all rows; Offset is still computed but goes unused.
            if (parameters.PerPage > 0)
            {
                sql += " LIMIT @PerPage OFFSET @Offset";
            }
            return _dataStore.Query<SharedBenefitsHistory>(sql, Arguments(parameters));
        }

        public async Task<TotalsBase> GetBenefitsHistoryTotals(SharedBenefitsHistoryParameters parameters)
        {
            // COUNT(*) is read as a long and narrowed with Convert.ToInt32, which throws if the
            // count exceeds int.MaxValue.
            var count = Convert.ToInt32(await _dataStore.ExecuteScalar<long>("SELECT COUNT(*) FROM `SharedBenefitsHistory`" + HISTORY_FILTER, Arguments(parameters)));
            // PageCount rounds up, so 45 rows at 20 per page gives (45 + 19) / 20 = 3. Without
            // paging, any rows make one page and none make zero.
            return new TotalsBase
            {
                Count = count,
                PageCount = parameters.PerPage > 0 ? (count + parameters.PerPage - 1) / parameters.PerPage : (count > 0 ? 1 : 0)
            };
        }

        public Task<IEnumerable<SharedBenefitsHistory>> GetHistoryDetails(int clientId, string phoneNumber, DateTime startTime, DateTime endTime)
        {
            // Matches one transferee number for the client, with both time bounds inclusive,
            // ordered by Id.
            return _dataStore.Query<SharedBenefitsHistory>(
                "SELECT * FROM `SharedBenefitsHistory` WHERE `ClientId` = @clientId AND `TransfereeMsisdn` = @phoneNumber"
                + " AND `AddedDate` >= @startTime AND `AddedDate` <= @endTime ORDER BY `Id`",
                new { clientId, phoneNumber, startTime, endTime });
        }

        /// <summary>
        /// Argument names match the placeholders in HISTORY_FILTER and the LIMIT clause. A Page
        /// below 1 counts as page 1, so Page 2 with PerPage 10 gives Offset 10, and PerPage 0 gives
        /// Offset 0.
        /// </summary>
        private static object Arguments(SharedBenefitsHistoryParameters parameters)
        {
            return new
            {
                parameters.ClientId,
                NickName = string.IsNullOrWhiteSpace(parameters.NickName) ? null : parameters.NickName,
                parameters.PerPage,
                Offset = (Math.Max(parameters.Page, 1) - 1) * parameters.PerPage
            };
        }
    }
}

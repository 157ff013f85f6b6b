/*
 * Reads and soft-deletes RecurringPayment rows with SQL run through the inherited _dataStore.
 * Every read includes LIVE, so rows flagged by SoftDeleteByClientId stop appearing. Single-row
 * lookups sort by Id descending and keep one row, so the newest match wins.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class RecurringPaymentRepository : BaseRepository<RecurringPayment>, IRecurringPaymentRepository
    {
        /// <summary>
        /// A constant WHERE fragment interpolated into each SELECT; it contains no caller input.
        /// </summary>
        private const string LIVE = "`IsDeleted` = 0";

        public RecurringPaymentRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        // Enabled auto-payments that are registered (completed), active or failed and whose monthly date has come.
        public Task<IEnumerable<RecurringPayment>> GetAllActiveOfPreviousYears(DateTime now)
        {
            // With now at the first of a month, an enabled Failed row dated the day before is
            // returned, while a later-dated row or one with another status is skipped.
            return _dataStore.Query<RecurringPayment>($"SELECT * FROM `RecurringPayment` WHERE {LIVE} AND `IsEnabled` = 1 AND `Status` IN @statuses AND `MonthlyDate` <= @now ORDER BY `Id`",
                new { now, statuses = new[] { (int)RecurringPaymentStatus.Active, (int)RecurringPaymentStatus.Completed, (int)RecurringPaymentStatus.Failed } });
        }

        public Task SoftDeleteByClientId(int clientId)
        {
            // Flags every row of the client, including rows already flagged, and removes nothing.
            return _dataStore.Execute("UPDATE `RecurringPayment` SET `IsDeleted` = 1 WHERE `ClientId` = @clientId", new { clientId });
        }

        public Task<IEnumerable<RecurringPayment>> GetAllByClientId(int clientId)
        {
            // Matches either column, so a payment that client 5 set up for client 7 is listed for
            // both 5 and 7.
            return _dataStore.Query<RecurringPayment>($"SELECT * FROM `RecurringPayment` WHERE {LIVE} AND (`ClientId` = @clientId OR `CreatorId` = @clientId) ORDER BY `Id`", new { clientId });
        }

        public Task<IEnumerable<RecurringPayment>> GetAllByCreatorId(int creatorId)
        {
            return _dataStore.Query<RecurringPayment>($"SELECT * FROM `RecurringPayment` WHERE {LIVE} AND `CreatorId` = @creatorId ORDER BY `Id`", new { creatorId });
        }

        public Task<RecurringPayment> GetByClientId(int clientId)
        {
            // Rows where the client is only the CreatorId are not matched.
            return _dataStore.QueryFirstOrDefault<RecurringPayment>($"SELECT * FROM `RecurringPayment` WHERE {LIVE} AND `ClientId` = @clientId ORDER BY `Id` DESC LIMIT 1", new { clientId });
        }

        public Task<RecurringPayment> GetByMsisdn(string msisdn)
        {
            return _dataStore.QueryFirstOrDefault<RecurringPayment>($"SELECT * FROM `RecurringPayment` WHERE {LIVE} AND `Msisdn` = @msisdn ORDER BY `Id` DESC LIMIT 1", new { msisdn });
        }

        public Task<RecurringPayment> GetLatestByMsisdn(string msisdn)
        {
            // Same query and result as GetByMsisdn.
            return GetByMsisdn(msisdn);
        }
    }
}

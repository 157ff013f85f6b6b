/*
 * Answers whether a number or a client has taken a retention offer since a given date, by counting
 * matching log rows.
 */
using System;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class RetentionOfferSubscriptionLogRepository : BaseRepository<RetentionOfferSubscriptionLog>, IRetentionOfferSubscriptionRepository
    {
        public RetentionOfferSubscriptionLogRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        // A retention offer taken by the number (or the client) since the date.
        public async Task<bool> HasRecentSubscriptionAsync(string msisdn, int? clientId, DateTime since)
        {
            // When clientId is null, its branch is false and only the number is matched. Otherwise
            // a row matching either the number or the client counts. The date bound is inclusive.
            var count = await _dataStore.ExecuteScalar<int>("SELECT COUNT(*) FROM `RetentionOfferSubscriptionLog` WHERE (`Msisdn` = @msisdn OR (@clientId IS NOT NULL AND `clientId` = @clientId)) AND `SubscriptionDate` >= @since", new { msisdn, clientId, since });
            return count > 0;
        }
    }
}

/*
 * Reads and deletes promo code log rows of a client number. Lookups narrow by client id, number,
 * promo code and status in different combinations. Lists come back oldest first by Id, and single
 * rows come back newest first.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class OffersPromoLogRepository : BaseRepository<OffersPromoLog>, IOffersPromoLogRepository
    {
        public OffersPromoLogRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<OffersPromoLog>> GetByMsisdn(string msisdn)
        {
            // The number is matched against the ClientMsisdn column.
            return _dataStore.Query<OffersPromoLog>("SELECT * FROM `OffersPromoLog` WHERE `ClientMsisdn` = @msisdn ORDER BY `Id`", new { msisdn });
        }

        public Task DeleteUnused(string msisdn, string offeringId)
        {
            return _dataStore.Execute("DELETE FROM `OffersPromoLog` WHERE `ClientMsisdn` = @msisdn AND `SecondaryOfferingId` = @offeringId AND `Status` = @redeemed", new { msisdn, offeringId, redeemed = OfferPromoStatus.Redeemed });
        }

        public Task<OffersPromoLog> GetPromoLog(int clientId, string msisdn, string promoCode)
        {
            // Client id, number and code must all match, so the same code logged for another
            // number of the client is not returned.
            return _dataStore.QueryFirstOrDefault<OffersPromoLog>("SELECT * FROM `OffersPromoLog` WHERE `ClientId` = @clientId AND `ClientMsisdn` = @msisdn AND `PromoCode` = @promoCode ORDER BY `Id` DESC LIMIT 1", new { clientId, msisdn, promoCode });
        }

        public Task<IEnumerable<OffersPromoLog>> GetPromoLogs(int clientId, string msisdn, OfferPromoStatus status, string exceptPromoCode)
        {
            // A null exceptPromoCode turns the exclusion off through the IS NULL test, because
            // comparing with NULL would drop every row. When a code is set, rows whose PromoCode
            // is NULL drop out as well, since NULL <> x is never true.
            return _dataStore.Query<OffersPromoLog>("SELECT * FROM `OffersPromoLog` WHERE `ClientId` = @clientId AND `ClientMsisdn` = @msisdn AND `Status` = @status AND (@exceptPromoCode IS NULL OR `PromoCode` <> @exceptPromoCode) ORDER BY `Id`", new { clientId, msisdn, status, exceptPromoCode });
        }

        public Task<IEnumerable<OffersPromoLog>> GetPromoLogs(string msisdn, OfferPromoStatus status)
        {
            // Unlike the overload above, the client id is not checked, only the number and the
            // status.
            return _dataStore.Query<OffersPromoLog>("SELECT * FROM `OffersPromoLog` WHERE `ClientMsisdn` = @msisdn AND `Status` = @status ORDER BY `Id`", new { msisdn, status });
        }

        public Task<IEnumerable<OffersPromoLog>> GetPromoLogs(string promoCode)
        {
            // Returns every row with the code, across all clients and numbers.
            return _dataStore.Query<OffersPromoLog>("SELECT * FROM `OffersPromoLog` WHERE `PromoCode` = @promoCode ORDER BY `Id`", new { promoCode });
        }
    }
}

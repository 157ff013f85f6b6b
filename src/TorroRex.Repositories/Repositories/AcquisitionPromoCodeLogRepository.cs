/*
 * Reads the acquisition promo-code log by combinations of order, status, promo code, client,
 * number and offer. Every single-row lookup sorts by Id descending with LIMIT 1, so it returns the
 * highest-Id match or null. The two list queries return every match.
 */
using System.Collections.Generic;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class AcquisitionPromoCodeLogRepository : BaseRepository<AcquisitionPromoCodeLog>, IAcquisitionPromoCodeLogRepository
    {
        public AcquisitionPromoCodeLogRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        /// <summary>
        /// status is bound as a plain int, so callers pass the stored numeric status; an order with
        /// several logs in that status gives the highest-Id one.
        /// </summary>
        public Task<AcquisitionPromoCodeLog> Get(int orderId, int status)
        {
            return _dataStore.QueryFirstOrDefault<AcquisitionPromoCodeLog>("SELECT * FROM `AcquisitionPromoCodeLog` WHERE `OrderId` = @orderId AND `Status` = @status ORDER BY `Id` DESC LIMIT 1", new { orderId, status });
        }

        public Task<AcquisitionPromoCodeLog> GetLastLog(string promoCode, string msisdn)
        {
            return _dataStore.QueryFirstOrDefault<AcquisitionPromoCodeLog>("SELECT * FROM `AcquisitionPromoCodeLog` WHERE `PromoCode` = @promoCode AND `Msisdn` = @msisdn ORDER BY `Id` DESC LIMIT 1", new { promoCode, msisdn });
        }

        /// <summary>
        /// Unlike the two-argument overload, this one also requires the client id, so a log with
        /// the same code and number under another client is not returned.
        /// </summary>
        public Task<AcquisitionPromoCodeLog> GetLastLog(string promoCode, int clientId, string msisdn)
        {
            return _dataStore.QueryFirstOrDefault<AcquisitionPromoCodeLog>("SELECT * FROM `AcquisitionPromoCodeLog` WHERE `PromoCode` = @promoCode AND `ClientId` = @clientId AND `Msisdn` = @msisdn ORDER BY `Id` DESC LIMIT 1", new { promoCode, clientId, msisdn });
        }

        /// <summary>
        /// Narrower than GetPromoLogByOrder: the log must also carry this code, so an order whose
        /// newest log names another code can still match an older log.
        /// </summary>
        public Task<AcquisitionPromoCodeLog> GetPromoLogByOrderAndPromo(int orderId, string promoCode)
        {
            return _dataStore.QueryFirstOrDefault<AcquisitionPromoCodeLog>("SELECT * FROM `AcquisitionPromoCodeLog` WHERE `OrderId` = @orderId AND `PromoCode` = @promoCode ORDER BY `Id` DESC LIMIT 1", new { orderId, promoCode });
        }

        // The number's acquisition promo-code logs, latest first.
        public Task<IEnumerable<AcquisitionPromoCodeLog>> Get(string msisdn)
        {
            return _dataStore.Query<AcquisitionPromoCodeLog>("SELECT * FROM `AcquisitionPromoCodeLog` WHERE `Msisdn` = @msisdn ORDER BY `Id` DESC", new { msisdn });
        }

        /// <summary>
        /// Sorted by Id ascending, oldest first, which is the reverse of the per-number list; an
        /// unknown code gives an empty sequence.
        /// </summary>
        public Task<IEnumerable<AcquisitionPromoCodeLog>> GetPromoLogs(string promoCode)
        {
            return _dataStore.Query<AcquisitionPromoCodeLog>("SELECT * FROM `AcquisitionPromoCodeLog` WHERE `PromoCode` = @promoCode ORDER BY `Id`", new { promoCode });
        }

        public Task<AcquisitionPromoCodeLog> GetLastLogByPromoCodeAndStatus(string promoCode, int status)
        {
            return _dataStore.QueryFirstOrDefault<AcquisitionPromoCodeLog>("SELECT * FROM `AcquisitionPromoCodeLog` WHERE `PromoCode` = @promoCode AND `Status` = @status ORDER BY `Id` DESC LIMIT 1", new { promoCode, status });
        }

        /// <summary>
        /// Takes the newest log of the order, whatever its status or code.
        /// </summary>
        public Task<AcquisitionPromoCodeLog> GetPromoLogByOrder(int orderId)
        {
            return _dataStore.QueryFirstOrDefault<AcquisitionPromoCodeLog>("SELECT * FROM `AcquisitionPromoCodeLog` WHERE `OrderId` = @orderId ORDER BY `Id` DESC LIMIT 1", new { orderId });
        }

        // The latest log of the code for the number and offer.
        public Task<AcquisitionPromoCodeLog> Get(string msisdn, string offerId, string promoCode)
        {
            return _dataStore.QueryFirstOrDefault<AcquisitionPromoCodeLog>("SELECT * FROM `AcquisitionPromoCodeLog` WHERE `Msisdn` = @msisdn AND `OfferId` = @offerId AND `PromoCode` = @promoCode ORDER BY `Id` DESC LIMIT 1", new { msisdn, offerId, promoCode });
        }
    }
}

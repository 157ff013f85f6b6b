/*
 * Declares OffersPromoLog queries by msisdn, client, promo code and OfferPromoStatus, plus a
 * delete scoped to an msisdn and an offering id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IOffersPromoLogRepository : IBaseRepository<OffersPromoLog>
    {
        Task<IEnumerable<OffersPromoLog>> GetByMsisdn(string msisdn);
        Task DeleteUnused(string msisdn, string offeringId);
        Task<OffersPromoLog> GetPromoLog(int clientId, string msisdn, string promoCode);
        /// <summary>
        /// exceptPromoCode defaults to null, so callers that leave it out pass no code to exclude.
        /// </summary>
        Task<IEnumerable<OffersPromoLog>> GetPromoLogs(int clientId, string msisdn, OfferPromoStatus status, string exceptPromoCode = null);
        Task<IEnumerable<OffersPromoLog>> GetPromoLogs(string msisdn, OfferPromoStatus status);
        /// <summary>
        /// This overload takes only a promo code, with no client, msisdn or status.
        /// </summary>
        Task<IEnumerable<OffersPromoLog>> GetPromoLogs(string promoCode);
    }
}

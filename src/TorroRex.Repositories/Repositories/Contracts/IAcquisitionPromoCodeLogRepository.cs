/*
 * Adds AcquisitionPromoCodeLog queries to the base repository. Most return one log, found by
 * order, promo code, status, msisdn or client, and two return lists, by promo code or by msisdn.
 * Get and GetLastLog are overloaded, so the argument types decide which lookup runs.
 */
using System.Collections.Generic;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IAcquisitionPromoCodeLogRepository : IBaseRepository<AcquisitionPromoCodeLog>
    {
        /// <summary>
        /// Here status is a plain int, not an enum, so callers pass the numeric value.
        /// </summary>
        Task<AcquisitionPromoCodeLog> Get(int orderId, int status);

        Task<AcquisitionPromoCodeLog> GetLastLog(string promoCode, string msisdn);

        /// <summary>
        /// This adds a client id to the two-argument GetLastLog above.
        /// </summary>
        Task<AcquisitionPromoCodeLog> GetLastLog(string promoCode, int clientId, string msisdn);

        Task<AcquisitionPromoCodeLog> GetPromoLogByOrderAndPromo(int orderId, string promoCode);

        Task<IEnumerable<AcquisitionPromoCodeLog>> GetPromoLogs(string promoCode);

        Task<IEnumerable<AcquisitionPromoCodeLog>> Get(string msisdn);

        Task<AcquisitionPromoCodeLog> GetLastLogByPromoCodeAndStatus(string promoCode, int status);

        Task<AcquisitionPromoCodeLog> GetPromoLogByOrder(int orderId);

        Task<AcquisitionPromoCodeLog> Get(string msisdn, string offerId, string promoCode);
    }
}

/*
 * Declares referral code log lookups by order id, by code with status, and by referred number, on
 * top of IBaseRepository. Three overloads share the name Get.
 */
using System.Collections.Generic;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IReferralCodeLogRepository : IBaseRepository<ReferralCodeLog>
    {
        /// <summary>
        /// Status here is a plain int, not an enum type.
        /// </summary>
        Task<ReferralCodeLog> Get(int orderId, int status);

        Task<IEnumerable<ReferralCodeLog>> Get(string code, int status);

        Task<ReferralCodeLog> GetLastByCode(string code, string referredMsisdn);

        Task<ReferralCodeLog> GetLogByOrderAndPromo(int orderId, string code);

        Task<ReferralCodeLog> GetLogByOrder(int orderId);

        /// <summary>
        /// Takes three strings, so its signature differs from Get(string, int) by parameter count
        /// and types.
        /// </summary>
        Task<ReferralCodeLog> Get(string referredMsisdn, string offerId, string code);
    }
}

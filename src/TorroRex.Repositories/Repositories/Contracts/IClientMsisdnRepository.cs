/*
 * Declares ClientMsisdn lookups by client id, by client and phone number, by phone number alone,
 * and by referral code, plus a list of a client's msisdns.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IClientMsisdnRepository : IBaseRepository<ClientMsisdn>
    {
        Task<ClientMsisdn> Get(int clientId);

        Task<ClientMsisdn> Get(int clientId, string phoneNumber);

        Task<ClientMsisdn> GetByBrireroNumber(string phoneNumber);

        /// <summary>
        /// Returns a Client rather than a ClientMsisdn, so the caller gets the number's owner
        /// directly.
        /// </summary>
        Task<Client> GetClientByPhoneNumber(string phoneNumber);

        Task<IEnumerable<ClientMsisdn>> GetAllClientMsisdns(int clientId);

        Task<ClientMsisdn> GetClientByReferralCode(string referralCode);
    }
}

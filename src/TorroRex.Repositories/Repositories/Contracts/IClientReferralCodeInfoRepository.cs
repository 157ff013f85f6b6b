/*
 * Adds one query that returns a list of ClientReferralCodeInfo records for an msisdn string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IClientReferralCodeInfoRepository : IBaseRepository<ClientReferralCodeInfo>
    {
        Task<IEnumerable<ClientReferralCodeInfo>> Get(string msisdn);
    }
}

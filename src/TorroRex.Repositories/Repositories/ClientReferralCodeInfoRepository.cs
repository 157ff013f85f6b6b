/*
 * Returns all referral-code records for one msisdn in ascending Id order, or an empty list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class ClientReferralCodeInfoRepository : BaseRepository<ClientReferralCodeInfo>, IClientReferralCodeInfoRepository
    {
        public ClientReferralCodeInfoRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<ClientReferralCodeInfo>> Get(string msisdn)
        {
            return _dataStore.Query<ClientReferralCodeInfo>("SELECT * FROM `ClientReferralCodeInfo` WHERE `Msisdn` = @msisdn ORDER BY `Id`", new { msisdn });
        }
    }
}

/*
 * Reads the referral code terms from the most recently added row.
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
    public class ReferralCodeTermsRepository : BaseRepository<ReferralCodeTerms>, IReferralCodeTermsRepository
    {
        public ReferralCodeTermsRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        /// <summary>
        /// Takes the row with the highest Id as the current terms. Older rows stay in the table but
        /// are never returned here, and an empty table gives the default.
        /// </summary>
        public Task<ReferralCodeTerms> Get()
        {
            return _dataStore.QueryFirstOrDefault<ReferralCodeTerms>("SELECT * FROM `ReferralCodeTerms` ORDER BY `Id` DESC LIMIT 1");
        }
    }
}

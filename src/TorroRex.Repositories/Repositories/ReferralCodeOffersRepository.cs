/*
 * Gives referral code offers only the generic operations inherited from BaseRepository and adds no
 * queries of its own.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class ReferralCodeOffersRepository : BaseRepository<ReferralCodeOffers>, IReferralCodeOffersRepository
    {
        public ReferralCodeOffersRepository(IDataStore dataStore) : base(dataStore)
        {
        }
    }
}

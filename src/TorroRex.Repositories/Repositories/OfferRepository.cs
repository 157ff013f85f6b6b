/*
 * Counts the offers the mobile app lists and turns that count into a page count.
 */
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams.Mobile;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class OfferRepository : BaseRepository<Offer>, IOfferRepository
    {
        public OfferRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        // The mobile app sees the active offers only.
        public async Task<TotalsBase> GetOffersForMobileTotals(MobileOfferParameters parameters)
        {
            var count = await _dataStore.ExecuteScalar<int>("SELECT COUNT(*) FROM `Offer` WHERE `ActiveStatus` = 1");
            var perPage = parameters?.PerPage ?? 0;
            // The page count rounds up: 45 offers at 20 per page give (45 + 19) / 20 = 3. A
            // missing or non-positive PerPage means one page holding everything, or zero pages
            // when there are no offers.
            return new TotalsBase { Count = count, PageCount = perPage > 0 ? (count + perPage - 1) / perPage : (count > 0 ? 1 : 0) };
        }
    }
}

/*
 * Adds one query that returns the non-generic TotalsBase for a set of MobileOfferParameters, so no
 * offer rows are typed into the result.
 */
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams.Mobile;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IOfferRepository : IBaseRepository<Offer>
    {
        Task<TotalsBase> GetOffersForMobileTotals(MobileOfferParameters parameters);
    }
}

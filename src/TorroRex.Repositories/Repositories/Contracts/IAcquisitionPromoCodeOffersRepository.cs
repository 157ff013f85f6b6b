/*
 * Declares no members of its own. It gives the base repository for AcquisitionPromoCodeOffers its
 * own interface type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IAcquisitionPromoCodeOffersRepository : IBaseRepository<AcquisitionPromoCodeOffers>
    {
    }
}

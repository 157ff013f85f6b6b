/*
 * Repository for AcquisitionPromoCodeOffers rows that adds no queries of its own; it only passes
 * the data store to the base repository.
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
    public class AcquisitionPromoCodeOffersRepository : BaseRepository<AcquisitionPromoCodeOffers>, IAcquisitionPromoCodeOffersRepository
    {
        public AcquisitionPromoCodeOffersRepository(IDataStore dataStore) : base(dataStore)
        {
        }
    }
}

/*
 * Looks up acquisition promo codes by their code text, on top of the base repository's members.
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
    public class AcquisitionPromoCodeRepository : BaseRepository<AcquisitionPromoCode>, IAcquisitionPromoCodeRepository
    {
        public AcquisitionPromoCodeRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<AcquisitionPromoCode> Get(string promoCode)
        {
            // If the code appears in several rows, the one with the highest Id is returned; an
            // unknown code gives null.
            return _dataStore.QueryFirstOrDefault<AcquisitionPromoCode>("SELECT * FROM `AcquisitionPromoCode` WHERE `PromoCode` = @promoCode ORDER BY `Id` DESC LIMIT 1", new { promoCode });
        }
    }
}

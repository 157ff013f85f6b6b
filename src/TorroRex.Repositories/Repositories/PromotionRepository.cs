/*
 * Finds promotions running at a given moment: by code, by code with an optional offering or
 * secondary plan, by code for a number, or a code-less offer for a number. Start and end dates are
 * both inclusive. Get and GetByCodeAndOffer use the application's UtcNow, while GetActive and
 * GetActiveOffer take the time from the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class PromotionRepository : BaseRepository<Promotion>, IPromotionRepository
    {
        public PromotionRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        // The code's promotions still running.
        public Task<IEnumerable<Promotion>> Get(string promoCode)
        {
            // now is DateTime.UtcNow, so StartDate and EndDate must be stored in UTC for the
            // window to line up.
            return _dataStore.Query<Promotion>("SELECT * FROM `Promotion` WHERE `Code` = @promoCode AND `StartDate` <= @now AND `EndDate` >= @now ORDER BY `Id`", new { promoCode, now = DateTime.UtcNow });
        }

        public Task<Promotion> GetByCodeAndOffer(string promoCode, string offeringId, int? secondaryPlanId)
        {
            // A null offeringId or secondaryPlanId drops that filter. With both null, any running
            // promotion of the code matches, lowest Id first.
            return _dataStore.QueryFirstOrDefault<Promotion>(
                "SELECT * FROM `Promotion` WHERE `Code` = @promoCode AND (@offeringId IS NULL OR `OfferingId` = @offeringId) AND (@secondaryPlanId IS NULL OR `SecondaryPlanId` = @secondaryPlanId) AND `StartDate` <= @now AND `EndDate` >= @now ORDER BY `Id` LIMIT 1",
                new { promoCode, offeringId, secondaryPlanId, now = DateTime.UtcNow });
        }

        // A code's promotions open to every number or meant for this one.
        public Task<IEnumerable<Promotion>> GetActive(string promoCode, string msisdn, DateTime now)
        {
            // Open and number-specific promotions come back together, in Id order.
            return _dataStore.Query<Promotion>("SELECT * FROM `Promotion` WHERE `Code` = @promoCode AND (`Msisdn` IS NULL OR `Msisdn` = @msisdn) AND `StartDate` <= @now AND `EndDate` >= @now ORDER BY `Id`", new { promoCode, msisdn, now });
        }

        // An offer made to one number, without a code.
        public Task<Promotion> GetActiveOffer(string msisdn, string offeringId, DateTime now)
        {
            // Code IS NULL keeps code-based promotions out, even one that names this number; the
            // lowest Id wins.
            return _dataStore.QueryFirstOrDefault<Promotion>("SELECT * FROM `Promotion` WHERE `Code` IS NULL AND `Msisdn` = @msisdn AND `OfferingId` = @offeringId AND `StartDate` <= @now AND `EndDate` >= @now ORDER BY `Id` LIMIT 1", new { msisdn, offeringId, now });
        }
    }
}

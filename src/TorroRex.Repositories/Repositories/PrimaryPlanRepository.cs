/*
 * Looks up primary plans by offering, by Id and by role: data, junior or multi-SIM. The lookups
 * differ in whether deleted or inactive plans count and in how ties are broken, so the choice of
 * method matters.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class PrimaryPlanRepository : BaseRepository<PrimaryPlan>, IPrimaryPlanRepository
    {
        public PrimaryPlanRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<PrimaryPlan> GetByOfferingId(string offeringId)
        {
            // Skips deleted plans but has no ORDER BY, so among duplicate offerings the row
            // returned is not fixed; Get orders by Id instead.
            return _dataStore.QueryFirstOrDefault<PrimaryPlan>("SELECT * FROM `PrimaryPlan` WHERE `OfferingId` = @offeringId AND `IsDeleted` = 0 LIMIT 1", new { offeringId });
        }

        // The active data plan of a payment type, the one onboarding data add-ons go with.
        public Task<PrimaryPlan> GetDataPlan(PaymentType paymentType)
        {
            // When several active data plans share a payment type, the lowest Sorting wins, then
            // the lowest Id.
            return _dataStore.QueryFirstOrDefault<PrimaryPlan>("SELECT * FROM `PrimaryPlan` WHERE `IsDataPlan` = 1 AND `PaymentType` = @paymentType AND `IsActive` = 1 AND `IsDeleted` = 0 ORDER BY `Sorting`, `Id` LIMIT 1", new { paymentType });
        }

        public Task<PrimaryPlan> GetJuniorSimPlan()
        {
            // There is no active, deleted or payment type check; the lowest-Id junior plan is
            // returned.
            return _dataStore.QueryFirstOrDefault<PrimaryPlan>("SELECT * FROM `PrimaryPlan` WHERE `IsJuniorPlan` = 1 ORDER BY `Id` LIMIT 1");
        }

        // The cheapest multi-SIM plan of the payment type; a free one only when the client may still use it.
        public Task<PrimaryPlan> GetMultiSimPlan(PaymentType paymentType, bool canUseFreeSimPlan = false)
        {
            // With canUseFreeSimPlan false, Price > 0 hides free plans. With it true, a price-0
            // plan sorts first and wins. Deleted and inactive plans are not filtered out.
            return _dataStore.QueryFirstOrDefault<PrimaryPlan>("SELECT * FROM `PrimaryPlan` WHERE `IsMultiSimPlan` = 1 AND `PaymentType` = @paymentType AND (@canUseFreeSimPlan OR `Price` > 0) ORDER BY `Price`, `Id` LIMIT 1", new { paymentType, canUseFreeSimPlan });
        }

        public Task<PrimaryPlan> GetById(int id)
        {
            return Find(id);
        }

        public Task<PrimaryPlan> Get(string offeringId)
        {
            return _dataStore.QueryFirstOrDefault<PrimaryPlan>("SELECT * FROM `PrimaryPlan` WHERE `OfferingId` = @offeringId AND `IsDeleted` = 0 ORDER BY `Id` LIMIT 1", new { offeringId });
        }

        public Task<PrimaryPlan> GetByOfferingId(string offeringId, bool isBlue)
        {
            // Filters on IsBlue but not on IsDeleted, unlike the one-argument overload.
            return _dataStore.QueryFirstOrDefault<PrimaryPlan>("SELECT * FROM `PrimaryPlan` WHERE `OfferingId` = @offeringId AND `IsBlue` = @isBlue ORDER BY `Id` LIMIT 1", new { offeringId, isBlue });
        }
    }
}

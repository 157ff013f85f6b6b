/*
 * Reads, searches, pages and soft-deletes secondary plans. VIEW joins plans to their tags for
 * tag-aware reads. SEARCH holds the filter shared by GetAll and GetTotals, and both also take
 * their parameters from Arguments, so a page and its totals count the same rows.
 * SortSecondaryPlans works in memory on rows already loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.PlanModels;
using TorroRex.Entities.API.Models.PlanModels.Mobile;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums.Plan;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;

namespace TorroRex.Repositories.Repositories.Plans
{
    public class SecondaryPlanRepository : BaseRepository<SecondaryPlan>, ISecondaryPlanRepository
    {
        // Plans with their assigned tags, one row per tag (a plan without tags gives one row).
        private const string VIEW = "SELECT p.*, t.`Id` AS PlanTagId, a.`Id` AS AssignedSecondaryPlanTagId, t.`NameEN` AS PlanTagNameEN, t.`NameAR` AS PlanTagNameAR, COALESCE(t.`IsPackage`, 0) AS IsPackage, COALESCE(t.`Sorting`, 0) AS PlanTagSorting " +
            "FROM `SecondaryPlan` p LEFT JOIN `AssignedSecondaryPlanTag` a ON a.`PlanId` = p.`Id` LEFT JOIN `PlanTag` t ON t.`Id` = a.`TagId`";
        private const string SEARCH = " WHERE p.`IsDeleted` = 0 AND (@search IS NULL OR p.`OfferingId` LIKE @like OR p.`OfferingName` LIKE @like OR p.`DisplayNameEN` LIKE @like OR p.`DisplayNameAR` LIKE @like) AND (@noTypes OR p.`PlanType` IN @planTypes)";

        public SecondaryPlanRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<SecondaryPlan> Get(string offeringId)
        {
            // There is no IsDeleted filter and no ORDER BY, so a deleted plan can be returned.
            // Unlike GetPlanByOfferId, nothing ranks duplicate offerings.
            return _dataStore.QueryFirstOrDefault<SecondaryPlan>("SELECT * FROM `SecondaryPlan` WHERE `OfferingId` = @offeringId LIMIT 1", new { offeringId });
        }

        public Task<IEnumerable<SecondaryPlanGridView>> GetTagsByPlanId(int planId)
        {
            // a.Id IS NOT NULL drops the single untagged row the LEFT JOIN produces for a plan
            // without tags. Such a plan yields an empty list.
            return _dataStore.Query<SecondaryPlanGridView>(VIEW + " WHERE p.`Id` = @planId AND a.`Id` IS NOT NULL", new { planId });
        }

        public Task<SecondaryPlanGridView> GetByOfferingId(string offeringId)
        {
            // A plan with several tags gives several VIEW rows. LIMIT 1 keeps one of them, and
            // ORDER BY p.Id does not decide which tag's fields it carries.
            return _dataStore.QueryFirstOrDefault<SecondaryPlanGridView>(VIEW + " WHERE p.`OfferingId` = @offeringId AND p.`IsDeleted` = 0 ORDER BY p.`Id` LIMIT 1", new { offeringId });
        }

        public Task<IEnumerable<SecondaryPlanGridView>> GetAll(SecondaryPlanParameters parameters)
        {
            // Null parameters or a PerPage of 0 or less return every matching row unpaged. This
            // reads SecondaryPlan alone, so the grid view's tag columns are not part of the
            // result.
            var perPage = parameters?.PerPage ?? 0;
            var sql = "SELECT * FROM `SecondaryPlan` p" + SEARCH + " ORDER BY p.`Id`" + (perPage > 0 ? " LIMIT @perPage OFFSET @offset" : "");
            return _dataStore.Query<SecondaryPlanGridView>(sql, Arguments(parameters));
        }

        public async Task<TotalsBase> GetTotals(SecondaryPlanParameters parameters)
        {
            var count = await _dataStore.ExecuteScalar<int>("SELECT COUNT(*) FROM `SecondaryPlan` p" + SEARCH, Arguments(parameters));
            var perPage = parameters?.PerPage ?? 0;
            // PageCount is a ceiling division: 25 rows at 10 per page gives (25 + 9) / 10 = 3.
            // Unpaged, all rows form one page, or zero pages when nothing matches.
            return new TotalsBase { Count = count, PageCount = perPage > 0 ? (count + perPage - 1) / perPage : (count > 0 ? 1 : 0) };
        }

        private static object Arguments(SecondaryPlanParameters parameters)
        {
            var perPage = parameters?.PerPage ?? 0;
            // Plan types are sent as ints. An empty list still needs a non-empty array for IN, so
            // -1 is sent. noTypes is then true, which satisfies the filter before the IN list
            // matters.
            var types = (parameters?.PlanTypes ?? new PlanType[0]).Select(t => (int)t).ToArray();
            // A null Search gives a like of "%%", but search is then null and the text filter is
            // skipped. A missing Page or a Page below 1 counts as page 1. Page 3 at 10 per page
            // gives offset (3 - 1) * 10 = 20.
            return new
            {
                search = parameters?.Search,
                like = $"%{parameters?.Search}%",
                noTypes = types.Length == 0,
                planTypes = types.Length == 0 ? new[] { -1 } : types,
                perPage,
                offset = (Math.Max(parameters?.Page ?? 1, 1) - 1) * perPage
            };
        }

        public Task<IEnumerable<SecondaryPlanGridView>> GetAllByType(params PlanType[] planTypes)
        {
            var types = (planTypes ?? new PlanType[0]).Select(t => (int)t).ToArray();
            // With no types, or a null array, -1 is sent, so only rows whose PlanType is -1 would
            // match. Through VIEW, a plan appears once for each of its tags.
            return _dataStore.Query<SecondaryPlanGridView>(VIEW + " WHERE p.`IsDeleted` = 0 AND p.`PlanType` IN @types", new { types = types.Length == 0 ? new[] { -1 } : types });
        }

        // Tag sorting first, then cheapest and shortest; a plan listed under several tags is shown once.
        public IEnumerable<T> SortSecondaryPlans<T>(List<T> plans, string sortBy, params PlanType[] planTypes) where T : PlansMobile
        {
            // For each Id, the copy with the lowest Sorting is kept. Example: a plan under tags
            // sorted 2 and 5 stays once with Sorting 2. It is then ordered by Sorting, Price and
            // ValidityPeriodInDays; LINQ's OrderBy is stable, so full ties keep their input order.
            return plans.GroupBy(p => p.Id).Select(g => g.OrderBy(p => p.Sorting).First())
                .OrderBy(p => p.Sorting).ThenBy(p => p.Price).ThenBy(p => p.ValidityPeriodInDays).ToList();
        }

        public Task SoftDelete(SecondaryPlan plan)
        {
            // The entity is updated in memory to match the row, so a caller holding it sees the
            // change. The UPDATE reads only Id from it.
            plan.IsDeleted = true;
            plan.IsActive = false;
            return _dataStore.Execute("UPDATE `SecondaryPlan` SET `IsDeleted` = 1, `IsActive` = 0 WHERE `Id` = @Id", plan);
        }

        public Task<IEnumerable<SecondaryPlan>> GetPlanByType(PlanType planType)
        {
            // Returns whole SecondaryPlan rows of one type without tag columns, skipping deleted
            // plans.
            return _dataStore.Query<SecondaryPlan>("SELECT * FROM `SecondaryPlan` WHERE `PlanType` = @planType AND `IsDeleted` = 0", new { planType });
        }

        public Task<SecondaryPlan> GetPlanByOfferId(string offerId)
        {
            // Unlike Get, this lookup skips deleted plans.
            return _dataStore.QueryFirstOrDefault<SecondaryPlan>("SELECT * FROM `SecondaryPlan` WHERE `OfferingId` = @offerId AND `IsDeleted` = 0 LIMIT 1", new { offerId });
        }

        public Task<SecondaryPlan> GetById(int id)
        {
            return Find(id);
        }
    }
}

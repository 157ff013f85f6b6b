/*
 * Declares secondary plan data access: lookups by offering id or id, a filtered grid with totals,
 * lists by plan type, a soft delete and a sort helper. Grid-style calls return
 * SecondaryPlanGridView, while the others return SecondaryPlan entities.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.PlanModels;
using TorroRex.Entities.API.Models.PlanModels.Mobile;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums.Plan;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts.Plans
{
    public interface ISecondaryPlanRepository : IBaseRepository<SecondaryPlan>
    {
        Task<SecondaryPlan> Get(string offeringId);
        Task<IEnumerable<SecondaryPlanGridView>> GetTagsByPlanId(int planId);
        Task<SecondaryPlanGridView> GetByOfferingId(string offeringId);
        Task<IEnumerable<SecondaryPlanGridView>> GetAll(SecondaryPlanParameters parameters);
        Task<TotalsBase> GetTotals(SecondaryPlanParameters parameters);
        /// <summary>
        /// The params array lets callers pass any number of plan types, or none.
        /// </summary>
        Task<IEnumerable<SecondaryPlanGridView>> GetAllByType(params PlanType[] planTypes);
        /// <summary>
        /// The only synchronous member: it works on a list the caller has already loaded, and T
        /// must derive from PlansMobile.
        /// </summary>
        IEnumerable<T> SortSecondaryPlans<T>(List<T> plans, string sortBy, params PlanType[] planTypes) where T : PlansMobile;
        /// <summary>
        /// Takes the whole SecondaryPlan entity, not an id.
        /// </summary>
        Task SoftDelete(SecondaryPlan plan);
        Task<IEnumerable<SecondaryPlan>> GetPlanByType(PlanType planType);
        Task<SecondaryPlan> GetPlanByOfferId(string offerId);

        Task<SecondaryPlan> GetById(int id);
    }
}

/*
 * Declares reads of plan category tag views, for all of them or for the categories of one tag id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.PlanModels.Tags;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts.Plans
{
    public interface IPlanCategoryTagRepository : IBaseRepository<PlanCategoryTag>
    {
        Task<IEnumerable<PlanCategoryTagView>> GetAllPlanCategoryTag();
        /// <summary>
        /// The tag id is nullable, so callers can pass no tag at all.
        /// </summary>
        Task<IEnumerable<PlanCategoryTagView>> GetCategoriesByTagId(int? tagId);
    }
}

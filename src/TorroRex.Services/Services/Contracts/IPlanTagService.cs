/*
 * Declares create, read, update, delete, listing and totals for plan tags, plus reading plan
 * categories either from a cache or by tag id.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.PlanModels.Categories;
using TorroRex.Entities.API.Models.PlanModels.Tags;
using TorroRex.Entities.API.WebParams;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public interface IPlanTagService
    {
        Task<PlanTagDTO> Create(CreatePlanTagRequest request);

        Task Update(UpdatePlanTagRequest request);

        Task<PlanTagDTO> Get(int id);

        Task<BaseListResponse<PlanTagDTO>> GetAll(PlanTagParameters parameters);

        Task<TotalsBase> GetTotals(PlanTagParameters parameters);

        Task Delete(int id);

        /// <summary>
        /// Takes no arguments, unlike GetCategoriesByTagId.
        /// </summary>
        Task<IEnumerable<PlanCategoryTagView>> GetCachedCategories();

        Task<IEnumerable<PlanCategoryTagView>> GetCategoriesByTagId(int tagId);
    }
}

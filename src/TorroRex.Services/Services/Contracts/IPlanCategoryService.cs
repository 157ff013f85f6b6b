/*
 * Plan category create, read, update, delete, paged listing and totals. Create and Get return
 * PlanCategoryDTO, and GetAll and GetTotals share PlanCategoryParameters.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.PlanModels.Categories;
using TorroRex.Entities.API.WebParams;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IPlanCategoryService
    {
        Task<PlanCategoryDTO> Create(CreatePlanCategoryRequest request);
        Task Update(UpdatePlanCategoryRequest request);
        Task<PlanCategoryDTO> Get(int id);
        Task<BaseListResponse<PlanCategoryDTO>> GetAll(PlanCategoryParameters parameters);
        Task<TotalsBase> GetTotals(PlanCategoryParameters parameters);
        Task Delete(int id);
    }
}

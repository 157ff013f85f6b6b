/*
 * Manages FAQ tags: paged listing and totals over FAQTagParameters, create and update through
 * separate request types, and read or delete by integer id.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.FAQTagModels;
using TorroRex.Entities.API.WebParams;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IFAQTagService
    {
        Task<BaseListResponse<FAQTagDTO>> GetAll(FAQTagParameters parameters);
        Task<FAQTagDTO> Create(CreateFAQTagRequest request);
        Task Delete(int id);
        Task Update(UpdateFAQTagRequest request);
        Task<FAQTagDTO> Get(int id);
        Task<TotalsBase> GetTotals(FAQTagParameters parameters);
    }
}

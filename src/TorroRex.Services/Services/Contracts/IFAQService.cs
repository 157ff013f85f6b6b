/*
 * Manages FAQs with create, update, read and delete, paging and totals over FAQViewParameters, and
 * a language-based GetAll overload that returns FAQMobile items.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.FAQModels;
using TorroRex.Entities.API.Models.FAQModels.Mobile;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IFAQService
    {
        Task<FAQDTO> Create(CreateFAQRequest faq);
        Task Update(UpdateFAQRequest faq);
        Task<FAQDTO> Get(int id);
        Task Delete(int id);
        Task<BaseListResponse<FAQView>> GetAll(FAQViewParameters parameters);
        Task<BaseListResponse<FAQMobile>> GetAll(ServiceLanguage language);
        /// <summary>
        /// Takes the same parameter type as the paged GetAll, so one filter object can be used for
        /// both the page and its totals.
        /// </summary>
        Task<TotalsBase> GetTotals(FAQViewParameters parameters);
    }
}

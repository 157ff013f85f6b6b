/*
 * Links benefits to tags: adds a set of tag ids to one benefit, deletes a benefit's links, and
 * reads BenefitTagView rows. It does not extend IBaseRepository, so it has no inherited members.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.BenefitModels;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IBenefitTagRepository
    {
        Task AddManyTagsBenefit(int benefitId, IEnumerable<int> tagIds);
        Task DeleteAllFromBenefit(int benefitId);
        Task<IEnumerable<BenefitTagView>> GetTagsViewByBenefit(int benefitId);
        Task<IEnumerable<BenefitTagView>> GetTagsView();
    }
}

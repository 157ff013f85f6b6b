/*
 * Declares tag data access: lookup by English and Arabic names, listing, the last tag, batch
 * updates, a grid view with totals and the active tags.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.TagModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface ITagRepository : IBaseRepository<Tag>
    {
        /// <summary>
        /// Matches on both language names together.
        /// </summary>
        Task<Tag> Get(string nameEN, string nameAR);
        Task<IEnumerable<Tag>> Get();
        Task<Tag> GetLast();
        /// <summary>
        /// Takes a sequence, so several tags change in one call.
        /// </summary>
        Task UpdateMany(IEnumerable<Tag> tags);
        Task<IEnumerable<TagGridView>> GetGridView(TagParameters parameters);
        Task<TagTotals> GetTagTotals(TagParameters parameters);
        Task<IEnumerable<Tag>> GetActive();
    }
}

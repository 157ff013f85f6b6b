/*
 * Contract for managing tags: create, edit, reorder, grid listing and totals, lookup and deletion.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.TagModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Services.Services.Contracts
{
    public interface ITagService
    {
        Task<TagDetailsView> AddTag(TagDTO details, int? addedBy);
        Task<TagDetailsView> EditDetails(int id, TagDTO details, int? modifiedBy);
        /// <summary>
        /// Reorders several tags in one call and returns their updated details; the acting user's
        /// id is optional, as in add and edit.
        /// </summary>
        Task<IEnumerable<TagDetailsView>> UpdateOrder(IEnumerable<TagOrderDTO> details, int? modifiedBy);
        Task<IEnumerable<TagGridView>> GetGridView(TagParameters parameters);
        Task<Tag> Get(int id);
        Task<TagTotals> GetTagTotals(TagParameters parameters);
        Task Delete(int id);
    }
}

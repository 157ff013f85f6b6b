/*
 * Manages NumberCategoryMapping records: active lookups by NumberTiers or as a full list, batch
 * add and update from NumberCategoryMappingDto lists, and delete by integer id.
 */
using System.Collections.Generic;
using TorroRex.Entities.API.Models.MappingModels;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IMappingRepository : IBaseRepository<NumberCategoryMapping>
    {
        Task<NumberCategoryMapping> GetActiveNumberCategory(NumberTiers category);

        /// <summary>
        /// Add and update take a List rather than an IEnumerable, so callers pass a collection that
        /// is already built.
        /// </summary>
        Task AddNumberCategoryMapping(List<NumberCategoryMappingDto> mappings);

        Task UpdateNumberCategoryMapping(List<NumberCategoryMappingDto> mappings);

        Task DeleteNumberCategoryMapping(int id);

        Task<IEnumerable<NumberCategoryMapping>> GetActiveNumberCategories();
    }
}

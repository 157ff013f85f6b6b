/*
 * Keeps the mapping from number tiers to categories: it reads active mappings, adds and updates
 * mappings from DTOs converted through ToEntity, and deletes a mapping by id.
 */
using System.Collections.Generic;
using System.Linq;
using TorroRex.Entities.API.Models.MappingModels;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class MappingRepository : BaseRepository<NumberCategoryMapping>, IMappingRepository
    {
        public MappingRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<NumberCategoryMapping> GetActiveNumberCategory(NumberTiers category)
        {
            // The enum is cast to int to match the stored column. Of several active rows for one
            // tier, the newest by Id is taken.
            return _dataStore.QueryFirstOrDefault<NumberCategoryMapping>("SELECT * FROM `NumberCategoryMapping` WHERE `Category` = @category AND `IsActive` = 1 ORDER BY `Id` DESC LIMIT 1", new { category = (int)category });
        }

        public Task AddNumberCategoryMapping(List<NumberCategoryMappingDto> mappings)
        {
            // All DTOs go to AddMany in a single call, and Select converts each one only as
            // AddMany enumerates them.
            return AddMany(mappings.Select(m => m.ToEntity()));
        }

        public async Task UpdateNumberCategoryMapping(List<NumberCategoryMappingDto> mappings)
        {
            // Updates run one at a time, each awaited. If one fails, the earlier ones stay written
            // and the later ones are never tried.
            foreach (var mapping in mappings)
            {
                await Update(mapping.ToEntity());
            }
        }

        public Task DeleteNumberCategoryMapping(int id)
        {
            return _dataStore.Execute("DELETE FROM `NumberCategoryMapping` WHERE `Id` = @id", new { id });
        }

        public Task<IEnumerable<NumberCategoryMapping>> GetActiveNumberCategories()
        {
            // Returns every active mapping across all tiers, oldest first.
            return _dataStore.Query<NumberCategoryMapping>("SELECT * FROM `NumberCategoryMapping` WHERE `IsActive` = 1 ORDER BY `Id`");
        }
    }
}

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
            return _dataStore.QueryFirstOrDefault<NumberCategoryMapping>("SELECT * FROM `NumberCategoryMapping` WHERE `Category` = @category AND `IsActive` = 1 ORDER BY `Id` DESC LIMIT 1", new { category = (int)category });
        }
    }
}

using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class ExtraSimOtoOrderRepository : BaseRepository<ExtraSimOtoOrder>, IExtraSimOtoOrderRepository
    {
        public ExtraSimOtoOrderRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<ExtraSimOtoOrder>> FindByOtoOrderId(int otoOrderId)
        {
            return _dataStore.Query<ExtraSimOtoOrder>("SELECT * FROM `ExtraSimOtoOrder` WHERE `OtoOrderId` = @otoOrderId ORDER BY `Id`", new { otoOrderId });
        }
    }
}

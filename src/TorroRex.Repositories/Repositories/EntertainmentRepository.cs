/*
 * Lists the active entertainment rows, on top of the generic BaseRepository operations.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class EntertainmentRepository : BaseRepository<Entertainment>, IEntertainmentRepository
    {
        public EntertainmentRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<Entertainment>> GetAllActive()
        {
            // Active means IsActive = 1, and rows come in ascending Id order.
            return _dataStore.Query<Entertainment>("SELECT * FROM `Entertainment` WHERE `IsActive` = 1 ORDER BY `Id`");
        }
    }
}

/*
 * Lists the active hero packages, on top of the generic BaseRepository operations.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class HeroPackageRepository : BaseRepository<HeroPackage>, IHeroPackageRepository
    {
        public HeroPackageRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<HeroPackage>> GetAllActive()
        {
            // Active means IsActive = 1, and rows come in ascending Id order.
            return _dataStore.Query<HeroPackage>("SELECT * FROM `HeroPackage` WHERE `IsActive` = 1 ORDER BY `Id`");
        }
    }
}

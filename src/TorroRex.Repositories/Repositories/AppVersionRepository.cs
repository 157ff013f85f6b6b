/*
 * Reads and deletes app version rows: all of them, the newest for one operating system, or a given
 * set by id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class AppVersionRepository : BaseRepository<AppVersion>, IAppVersionRepository
    {
        public AppVersionRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<AppVersion>> Get()
        {
            return GetAll();
        }

        public Task Delete(IEnumerable<AppVersion> appVersions)
        {
            // Dapper expands the id list into one parameter per item; only the Ids of the passed
            // rows are used.
            return _dataStore.Execute("DELETE FROM `AppVersion` WHERE `Id` IN @ids", new { ids = appVersions.Select(a => a.Id).ToList() });
        }

        public Task<AppVersion> GetByDevice(ClientOperatingSystem device)
        {
            // Dapper sends the enum as its underlying number; when a system has several rows, the
            // highest Id wins.
            return _dataStore.QueryFirstOrDefault<AppVersion>("SELECT * FROM `AppVersion` WHERE `OperatingSystem` = @device ORDER BY `Id` DESC LIMIT 1", new { device });
        }
    }
}

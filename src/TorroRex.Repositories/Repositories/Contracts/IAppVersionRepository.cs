/*
 * Adds three AppVersion operations to the base repository: a list with no parameters, a delete
 * that takes a sequence of versions, and a single lookup by ClientOperatingSystem.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IAppVersionRepository : IBaseRepository<AppVersion>
    {
        Task<IEnumerable<AppVersion>> Get();
        Task Delete(IEnumerable<AppVersion> appVersions);
        Task<AppVersion> GetByDevice(ClientOperatingSystem device);
    }
}

/*
 * Declares storing required app versions, listing them, and checking whether a client must update
 * for a given operating system, version and Android type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.AppVersionModels;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.Enums;

namespace TorroRex.Services.Services.Contracts
{
    public interface IAppVersionService
    {
        Task AddOrReplaceRequiredAppVersion(List<AppVersionModel> appVersionModels);

        /// <summary>
        /// The Android type defaults to Default when not given.
        /// </summary>
        Task<AppUpdateRequired> IsUpdateRequired(ClientOperatingSystem device,
                                                 System.Version version,
                                                 AndroidType androidType = AndroidType.Default);

        Task<BaseListResponse<AppVersionDTO>> GetAppVersions();
    }
}

/*
 * API copy of one AppVersion record: the lowest accepted app version for one operating system. It
 * can only be built from a record.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.AppVersionModels
{
    public class AppVersionDTO
    {
        public string MinimumRequiredVersion { get; set; }
        public ClientOperatingSystem OperatingSystem { get; set; }

        public AppVersionDTO(AppVersion appVersion)
        {
            MinimumRequiredVersion = appVersion.MinimumRequiredVersion;
            OperatingSystem = appVersion.OperatingSystem;
        }
    }
}

/*
 * Plain input form of a minimum required version per operating system.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.AppVersionModels
{
    public class AppVersionModel
    {
        public string MinimumRequiredVersion { get; set; }
        public ClientOperatingSystem OperatingSystem { get; set; }
    }
}

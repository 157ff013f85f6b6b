/*
 * The lowest app version string accepted for one client operating system.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class AppVersion
    {
        public int Id { get; set; }
        public string MinimumRequiredVersion { get; set; }
        public ClientOperatingSystem OperatingSystem { get; set; }
    }
}

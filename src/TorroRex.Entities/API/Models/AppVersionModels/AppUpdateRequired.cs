/*
 * Version-check answer: whether an update is required, with the minimum and current versions.
 */
namespace TorroRex.Entities.API.Models.AppVersionModels
{
    public class AppUpdateRequired
    {
        public bool UpdateRequired { get; set; }
        public string MinimumRequiredVersion { get; set; }
        public string CurrentVersion { get; set; }
    }
}

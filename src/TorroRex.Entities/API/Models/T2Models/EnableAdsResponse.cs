/*
 * Reply holding a single flag, IsEnabled, for the ads setting.
 */
namespace TorroRex.Entities.API.Models.T2Models
{
    public class EnableAdsResponse
    {
        public bool IsEnabled { get; set; }
    }
}

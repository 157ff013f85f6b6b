/*
 * Carries the name and configuration text of a new game configuration.
 */
namespace TorroRex.Entities.API.Models.GamingModels
{
    public class AddGameConfigurationModel
    {
        public string Name { get; set; }
        public string Configuration { get; set; }
    }
}

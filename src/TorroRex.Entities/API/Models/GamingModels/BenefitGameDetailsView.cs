/*
 * Copies a GameConfiguration's Id, name and configuration text into a view object. The empty
 * constructor leaves all three at their defaults, and the other one needs a non-null entity.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.GamingModels
{
    public class BenefitGameDetailsView
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Configuration { get; set; }

        public BenefitGameDetailsView()
        {
        }

        public BenefitGameDetailsView(GameConfiguration game)
        {
            Id = game.Id;
            Name = game.Name;
            Configuration = game.Configuration;
        }
    }
}

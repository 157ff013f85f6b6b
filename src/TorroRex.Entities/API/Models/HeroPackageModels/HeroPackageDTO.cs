/*
 * Wraps a HeroPackage entity as it is, exposing the entity itself rather than copies of its
 * fields.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.HeroPackageModels
{
    public class HeroPackageDTO
    {
        public HeroPackage HeroPackage { get; set; }

        public HeroPackageDTO(HeroPackage heroPackage)
        {
            HeroPackage = heroPackage;
        }
    }
}

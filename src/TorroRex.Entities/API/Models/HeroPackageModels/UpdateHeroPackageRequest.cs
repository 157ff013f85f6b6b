/*
 * Takes every create field and adds the Id of the package to change and an active flag.
 */
namespace TorroRex.Entities.API.Models.HeroPackageModels
{
    public class UpdateHeroPackageRequest : CreateHeroPackageRequest
    {
        public int Id { get; set; }
        public bool IsActive { get; set; }
    }
}

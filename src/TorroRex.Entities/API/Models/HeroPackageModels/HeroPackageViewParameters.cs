namespace TorroRex.Entities.API.Models.HeroPackageModels
{
    public class HeroPackageViewParameters
    {
    }
}

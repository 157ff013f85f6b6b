/*
 * Carries a new hero package: title, description and button title in English and Arabic, one image
 * Id per language, a button URL and a price.
 */
namespace TorroRex.Entities.API.Models.HeroPackageModels
{
    public class CreateHeroPackageRequest
    {
        public string TitleEN { get; set; }
        public string TitleAR { get; set; }
        public string DescriptionEN { get; set; }
        public string DescriptionAR { get; set; }
        public string ButtonTitleEN { get; set; }
        public string ButtonTitleAR { get; set; }
        public int ImageIdEn { get; set; }
        public int ImageIdAr { get; set; }
        public string ButtonUrl { get; set; }
        public decimal Price { get; set; }
    }
}

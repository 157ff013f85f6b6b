/*
 * Flattens a HeroPackage for the mobile app into a single language. The title, description, button
 * title and image URL come from the Arabic columns when the language is Arabic, and from the
 * English columns otherwise. The Id, button URL and price are the same for both languages.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.HeroPackageModels
{
    public class MobileHeroPackageDTO
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ButtonTitle { get; set; }
        public string ButtonUrl { get; set; }
        public string ImageUrl { get; set; }
        public decimal Price { get; set; }

        public MobileHeroPackageDTO(HeroPackage heroPackage, ServiceLanguage language)
        {
            // Every ServiceLanguage value other than Arabic gets the English texts and image.
            bool arabic = language == ServiceLanguage.Arabic;
            Id = heroPackage.Id;
            Title = arabic ? heroPackage.TitleAR : heroPackage.TitleEN;
            Description = arabic ? heroPackage.DescriptionAR : heroPackage.DescriptionEN;
            ButtonTitle = arabic ? heroPackage.ButtonTitleAR : heroPackage.ButtonTitleEN;
            ButtonUrl = heroPackage.ButtonUrl;
            ImageUrl = arabic ? heroPackage.ImageUrlAr : heroPackage.ImageUrlEn;
            Price = heroPackage.Price;
        }
    }
}

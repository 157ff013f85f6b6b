/*
 * Holds the editable offer fields that OfferModel, AddOfferRequest and UpdateOfferRequest inherit:
 * English and Arabic title, description and content, an active flag and a teaser image id.
 */
namespace TorroRex.Entities.API.Models.OfferModels.Base
{
    public class OfferModelBase
    {
        public string TitleEN { get; set; }
        public string TitleAR { get; set; }
        public string DescriptionEN { get; set; }
        public string DescriptionAR { get; set; }
        public string ContentEN { get; set; }
        public string ContentAR { get; set; }
        public bool ActiveStatus { get; set; }
        public int TeaserImageId { get; set; }
    }
}

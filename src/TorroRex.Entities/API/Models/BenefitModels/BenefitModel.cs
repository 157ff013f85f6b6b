namespace TorroRex.Entities.API.Models.BenefitModels
{
    public class BenefitModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string DescriptionTeaser { get; set; }
        public string Location { get; set; }
    }
}

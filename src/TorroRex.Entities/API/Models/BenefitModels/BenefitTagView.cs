/*
 * Links one benefit to one tag and carries the tag's English and Arabic names.
 */
namespace TorroRex.Entities.API.Models.BenefitModels
{
    public class BenefitTagView
    {
        public int BenefitId { get; set; }
        public int TagId { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
    }
}

/*
 * Describes a benefit category for mobile by a short id and its name.
 */
namespace TorroRex.Entities.API.Models.BenefitModels.Mobile
{
    public class BenefitCategoryDetailsMobileView
    {
        public short Id { get; set; }
        public string Name { get; set; }
    }
}

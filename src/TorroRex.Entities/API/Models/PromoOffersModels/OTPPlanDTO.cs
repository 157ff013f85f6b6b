/*
 * Holds one plan's link, name, validity and price, all kept as plain text.
 */
namespace TorroRex.Entities.API.Models.PromoOffersModels
{
    public class OTPPlanDTO
    {
        public string PlanUrl { get; set; }
        public string Name { get; set; }
        public string Validity { get; set; }
        public string Price { get; set; }
    }
}

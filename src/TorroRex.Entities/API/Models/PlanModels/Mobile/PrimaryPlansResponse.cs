namespace TorroRex.Entities.API.Models.PlanModels.Mobile
{
    public class PrimaryPlansResponse
    {
        public string DisclaimerMSG { get; set; }
        public string OfferMessage { get; set; }
        public decimal PrepaidLowestPrice { get; set; }
        public decimal PostpaidLowestPrice { get; set; }
        public decimal DataPlansLowsetPrice { get; set; }
    }
}

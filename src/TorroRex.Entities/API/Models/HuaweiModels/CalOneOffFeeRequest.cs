/*
 * Inputs for a one-off fee calculation: the phone number, primary and secondary offering Ids, an
 * IsMNP flag, the extra SIM count, the SIM type and a commitment Id. It also takes an optional
 * discount percentage or amount.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class CalOneOffFeeRequest
    {
        public string PhoneNumber { get; set; }
        public string PrimaryOfferingId { get; set; }
        public string SecondaryOfferingId { get; set; }
        public bool IsMNP { get; set; }
        public int ExtraSimCount { get; set; }
        public TorroRex.Entities.Enums.SimType SimType { get; set; }
        public int CommitmentId { get; set; }
        public decimal? DiscountPercentage { get; set; }
        public decimal? discountAmount { get; set; }
        public string ItemToBeDeliveredName { get; set; }
    }
}

/*
 * Holds one purchased offering, filled by a single constructor call, with the dates and payment
 * type kept as raw strings.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class PurchasedOfferingDTO
    {
        public string OfferingId { get; set; }
        public long PurchaseSeq { get; set; }
        public string OfferingName { get; set; }
        public string EffectiveDate { get; set; }
        public string ExpireDate { get; set; }
        public string PaymentType { get; set; }
        /// <summary>
        /// offeringId, OfferingID and Id are read-only aliases that each return OfferingId, so
        /// setting OfferingId changes all four names at once.
        /// </summary>
        public string offeringId => OfferingId;
        public string OfferingID => OfferingId;

        /// <summary>
        /// No argument is checked, so null strings and any purchase sequence value are stored as
        /// given.
        /// </summary>
        public PurchasedOfferingDTO(string offeringId, long purchaseSeq, string offeringName, string effectiveDate, string expireDate, string paymentType)
        {
            OfferingId = offeringId;
            PurchaseSeq = purchaseSeq;
            OfferingName = offeringName;
            EffectiveDate = effectiveDate;
            ExpireDate = expireDate;
            PaymentType = paymentType;
        }

        public string Id => OfferingId;
    }
}

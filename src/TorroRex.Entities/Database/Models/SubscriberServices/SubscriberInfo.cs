/*
 * Subscriber details that both subscriber query messages use. It holds SubId, AcctId and CustId as
 * 64-bit integers, the number, ICCID, IMSI, IMEI, two language fields, and the payment type as an
 * int. The primary offering appears both as an id and as a full PurchasedOffering, and the
 * effective date is text. Status is text, while SubStatus is a nullable int.
 */
namespace TorroRex.Entities.Database.Models.SubscriberServices
{
    public class SubscriberInfo
    {
        public long SubId { get; set; }
        public string ServiceNumber { get; set; }
        public string ICCID { get; set; }
        public string IMSI { get; set; }
        public string Status { get; set; }
        public long AcctId { get; set; }
        public long CustId { get; set; }
        public int PaymentType { get; set; }
        public string Language { get; set; }
        public string WrittenLanguage { get; set; }
        public string IMEI { get; set; }
        public string PrimaryOfferingId { get; set; }
        public TorroRex.Entities.Database.Models.OfferingServices.PurchasedOffering PrimaryOffering { get; set; }
        public string EffectiveDate { get; set; }

        public int? SubStatus { get; set; }
    }
}

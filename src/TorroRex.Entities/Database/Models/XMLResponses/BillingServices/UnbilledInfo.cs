/*
 * Breakdown of unbilled charges into tax, usage, one-time, bill medium, minimum consumption,
 * discount and recurring parts, each a separate nested object that can be null.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BillingServices
{
    public class UnbilledInfo
    {
        public UnbilledTax Tax { get; set; }
        public UnbilledChargeAmount UsageCharge { get; set; }
        public UnbilledChargeAmount OneTimeCharge { get; set; }
        public UnbilledBillMediumCharge BillMediumCharge { get; set; }
        public UnbilledAmountValue MininumConsumption { get; set; }
        public UnbilledAmountValue Discount { get; set; }
        public UnbilledRecurringCharge RecurringCharge { get; set; }
    }
}

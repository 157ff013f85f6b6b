/*
 * Bill medium charge, with its amount nested in a ChargeInfo value.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BillingServices
{
    public class UnbilledBillMediumCharge
    {
        public UnbilledAmountValue ChargeInfo { get; set; }
    }
}

/*
 * Recurring charge amount together with the supplementary offering it belongs to.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BillingServices
{
    public class UnbilledRecurringCharge
    {
        public UnbilledRecurringOffering OfferingId { get; set; }
        public decimal ChargeAmt { get; set; }
    }
}

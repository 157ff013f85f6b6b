/*
 * The total charge of a call record, as a long amount.
 */
namespace TorroRex.Entities.Database.Models.BillingServices
{
    public class CDRChargeAmount
    {
        public long Amount { get; set; }
    }
}

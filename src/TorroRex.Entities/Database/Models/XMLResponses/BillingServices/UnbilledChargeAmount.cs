/*
 * One decimal charge amount, used for both the usage and the one-time charge.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BillingServices
{
    public class UnbilledChargeAmount
    {
        public decimal ChargeAmt { get; set; }
    }
}

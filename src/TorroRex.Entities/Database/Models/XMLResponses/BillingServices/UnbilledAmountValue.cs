/*
 * Holds one decimal amount, reused for the bill medium, minimum consumption and discount parts.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BillingServices
{
    public class UnbilledAmountValue
    {
        public decimal Amount { get; set; }
    }
}

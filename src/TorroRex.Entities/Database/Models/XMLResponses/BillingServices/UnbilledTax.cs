/*
 * Holds the decimal tax amount of the unbilled charges.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BillingServices
{
    public class UnbilledTax
    {
        public decimal TaxAmt { get; set; }
    }
}

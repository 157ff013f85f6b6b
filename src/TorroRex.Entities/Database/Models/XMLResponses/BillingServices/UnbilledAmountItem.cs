/*
 * Wraps the unbilled charge breakdown of one item.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BillingServices
{
    public class UnbilledAmountItem
    {
        public UnbilledInfo UnbilledInfo { get; set; }
    }
}

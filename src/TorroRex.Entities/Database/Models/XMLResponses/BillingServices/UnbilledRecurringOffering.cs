/*
 * Holds the supplementary offering id of a recurring charge.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BillingServices
{
    public class UnbilledRecurringOffering
    {
        public string SuppOfferingId { get; set; }
    }
}

/*
 * Returns a customer id, a status string and an offering name.
 */
namespace TorroRex.Entities.API.Models.Prireno
{
    public class CheckCustomerResponse
    {
        public int CustomerId { get; set; }
        public string Status { get; set; }
        public string OfferingName { get; set; }
    }
}

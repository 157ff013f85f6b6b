/*
 * Carries name, Arabic name, email, phone and offering name to create a customer.
 */
namespace TorroRex.Entities.API.Models.Prireno
{
    public class CreateCustomerRequest
    {
        public string Name { get; set; }
        public string ArabicName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string OfferingName { get; set; }
    }
}

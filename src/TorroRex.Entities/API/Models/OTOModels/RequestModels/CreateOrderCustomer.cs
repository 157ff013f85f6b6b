/*
 * Customer block for order creation: the inherited address and coordinates plus name, mobile and
 * email.
 */
namespace TorroRex.Entities.API.Models.OTOModels.RequestModels
{
    public class CreateOrderCustomer : OTOCustomer
    {
        public string Name { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
    }
}

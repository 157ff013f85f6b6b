/*
 * A client's postal address, with a type and with default, national-address and deleted flags.
 * Four public constructors take a port-in, delivery, extra SIM or SIM replacement order. Each
 * passes order.Customer to one private constructor, so every order type fills the same fields in
 * the same way.
 */
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.OTOModels.RequestModels;

namespace TorroRex.Entities.Database.Models
{
    public class ClientAddress
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public string Name { get; set; }
        public string AddressType { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string Street { get; set; }
        public string AddressLine4 { get; set; }
        public string PostCode { get; set; }
        public bool IsDefault { get; set; }
        public bool IsNationalAddress { get; set; }
        public bool IsDeleted { get; set; }

        public ClientAddress()
        {
        }

        /// <summary>
        /// The order itself must not be null, because order.Customer is read to make the chained
        /// call.
        /// </summary>
        public ClientAddress(int clientId, CreatePortInOrderModel order) : this(clientId, order.Customer)
        {
        }

        public ClientAddress(int clientId, CreateDeliveryOrderModel order) : this(clientId, order.Customer)
        {
        }

        public ClientAddress(int clientId, CreateExtraSimOrderModel order) : this(clientId, order.Customer)
        {
        }

        public ClientAddress(int clientId, CreateSimReplacmentModel order) : this(clientId, order.Customer)
        {
        }

        // The address the order is delivered to becomes the client's shipping address.
        private ClientAddress(int clientId, RequestCustomer customer)
        {
            // A null customer is allowed: every field then stays null, but the address is still
            // marked as default. District goes into Province and Address into Street.
            ClientId = clientId;
            Name = customer?.Name;
            City = customer?.City;
            Province = customer?.District;
            Street = customer?.Address;
            PostCode = customer?.PostCode;
            IsDefault = true;
        }
    }
}

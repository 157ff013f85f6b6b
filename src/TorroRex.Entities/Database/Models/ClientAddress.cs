using TorroRex.Entities.API.Models.OTOModels.DTO;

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

        public ClientAddress(int clientId, CreatePortInOrderModel order)
        {
            ClientId = clientId;
            City = order.Customer.City;
            Province = order.Customer.District;
            Street = order.Customer.Address;
            PostCode = order.Customer.PostCode;
        }
    }
}

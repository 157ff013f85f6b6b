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
    }
}

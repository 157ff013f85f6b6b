namespace TorroRex.Entities.Database.Models
{
    public class ClientAddress
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string PostCode { get; set; }
    }
}

namespace TorroRex.Entities.API.Models.OTOModels.RequestModels
{
    public class OTOCustomer
    {
        public string Address { get; set; }
        public string District { get; set; }
        public string City { get; set; }
        public string ZipCode { get; set; }
    }
}

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class CustomerInformationDTO
    {
        public string Email { get; set; }
        public string CustId { get; set; }
        public string Nationality { get; set; }
        public string Certificate { get; set; }
    }
}

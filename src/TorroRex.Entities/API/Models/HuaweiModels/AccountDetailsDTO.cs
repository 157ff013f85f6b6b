namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class AccountDetailsDTO
    {
        public decimal TotalAmount { get; set; }
    }
}

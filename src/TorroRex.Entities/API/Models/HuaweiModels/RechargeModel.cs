namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class RechargeModel
    {
        public string PhoneNumber { get; set; }
        public decimal Amount { get; set; }
    }
}

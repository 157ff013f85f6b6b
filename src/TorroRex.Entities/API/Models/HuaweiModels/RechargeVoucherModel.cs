namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class RechargeVoucherModel
    {
        public string PhoneNumber { get; set; }
        public string PIN { get; set; }
    }
}

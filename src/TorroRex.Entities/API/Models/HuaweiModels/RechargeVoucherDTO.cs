namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class RechargeVoucherDTO
    {
    }
}

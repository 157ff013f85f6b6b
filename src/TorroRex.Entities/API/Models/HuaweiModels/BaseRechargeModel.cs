/*
 * Holds only the phone number for a recharge.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class BaseRechargeModel
    {
        public string PhoneNumber { get; set; }
    }
}

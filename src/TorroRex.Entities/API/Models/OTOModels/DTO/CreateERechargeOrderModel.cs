/*
 * Input for an e-recharge order: the phone number to top up, the plan id and an email.
 */
namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class CreateERechargeOrderModel
    {
        public string PhoneNumber { get; set; }
        public int TopUpPlanId { get; set; }
        public string Email { get; set; }
    }
}

/*
 * Extends BaseActivationResponseDTO with an order id and one Huawei order id.
 */
namespace TorroRex.Entities.API.Models.OnboardingModels
{
    public class SimActivationResponseDTO : BaseActivationResponseDTO
    {
        public int OrderId { get; set; }
        public string HuaweiOrderId { get; set; }
    }
}

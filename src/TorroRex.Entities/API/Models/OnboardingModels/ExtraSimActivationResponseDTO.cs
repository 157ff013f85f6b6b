/*
 * Extends BaseActivationResponseDTO with an order id and a list of Huawei order ids.
 */
namespace TorroRex.Entities.API.Models.OnboardingModels
{
    public class ExtraSimActivationResponseDTO : BaseActivationResponseDTO
    {
        public int OrderId { get; set; }
        public System.Collections.Generic.List<string> HuaweiOrderIds { get; set; }
    }
}

/*
 * Input for a recharge: number, email and amount, the recharge purpose, and optional primary and
 * secondary plan ids.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class RechargeOrderModel
    {
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public decimal Amount { get; set; }
        public RechargePurpose RechargePurpose { get; set; }
        public int? SelectedPlanId { get; set; }
        public int? SelectedSecondaryPlanId { get; set; }
    }
}

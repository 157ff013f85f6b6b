/*
 * Carries a balance adjustment: the phone number, the amount, the balance type to adjust and an
 * IsBlueGigagoins flag.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class AdjustmentRequest
    {
        public string PhoneNumber { get; set; }
        public decimal Amount { get; set; }
        public TorroRex.Entities.Enums.AdjustmentBalanceType AdjustmentBalanceType { get; set; }
        public bool IsBlueGigagoins { get; set; }
    }
}

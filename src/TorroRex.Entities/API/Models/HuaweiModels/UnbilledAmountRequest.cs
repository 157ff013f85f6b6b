/*
 * Asks for a number's unbilled amount, with an optional payment type.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class UnbilledAmountRequest
    {
        public string PhoneNumber { get; set; }
        public TorroRex.Entities.Enums.PaymentType? PaymentType { get; set; }
    }
}

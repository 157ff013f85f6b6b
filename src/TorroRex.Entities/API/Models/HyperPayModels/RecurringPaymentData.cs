/*
 * Links an internal payment id and a recurring payment id with the provider payment id, the amount
 * and the registration id.
 */
namespace TorroRex.Entities.API.Models.HyperPayModels
{
    public class RecurringPaymentData
    {
        public int PaymentId { get; set; }
        public string HyperPayPaymentId { get; set; }
        public decimal Amount { get; set; }
        public int RecurringPaymentId { get; set; }
        public string RegistrationId { get; set; }
    }
}

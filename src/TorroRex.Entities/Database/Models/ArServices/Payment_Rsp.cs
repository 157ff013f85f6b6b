/*
 * Outer wrapper whose single property holds the payment result message.
 */
namespace TorroRex.Entities.Database.Models.ArServices
{
    public class Payment_Rsp
    {
        public PaymentResultMsg PaymentResultMsg { get; set; }
    }
}

/*
 * A payment's serial number, the paid amount and the new balance, all as longs.
 */
namespace TorroRex.Entities.Database.Models.ArServices
{
    public class PaymentResult
    {
        public string PaymentSerialNo { get; set; }
        public long Amount { get; set; }
        public long NewBalanceAmt { get; set; }
    }
}

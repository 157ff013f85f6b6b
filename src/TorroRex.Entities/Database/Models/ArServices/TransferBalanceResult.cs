/*
 * Both parties' balances after a balance transfer, as long amounts.
 */
namespace TorroRex.Entities.Database.Models.ArServices
{
    public class TransferBalanceResult
    {
        public long TransferorBalance { get; set; }
        public long TransfereeBalance { get; set; }
    }
}

/*
 * Outer wrapper whose single property holds the transfer result message.
 */
namespace TorroRex.Entities.Database.Models.ArServices
{
    public class TransferBalance_Rsp
    {
        public TransferBalanceResultMsg TransferBalanceResultMsg { get; set; }
    }
}

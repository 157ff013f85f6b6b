/*
 * A transfer response message: the common result header plus both balances after the transfer.
 */
namespace TorroRex.Entities.Database.Models.ArServices
{
    public class TransferBalanceResultMsg
    {
        public TorroRex.Entities.Database.Models.XMLResponses.Common.ResultHeader ResultHeader { get; set; }
        public TransferBalanceResult TransferBalanceResult { get; set; }
    }
}

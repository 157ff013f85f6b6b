/*
 * One recharge history row holding the trade time as text, the amount, the recharge type and the
 * channel.
 */
namespace TorroRex.Entities.Database.Models.RechargeServices
{
    public class RechargeLogRecord
    {
        public string TradeTime { get; set; }
        public decimal Amount { get; set; }
        public string RechargeType { get; set; }
        public string Channel { get; set; }
    }
}

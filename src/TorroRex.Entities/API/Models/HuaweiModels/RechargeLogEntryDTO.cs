/*
 * Copies the trade time, amount, recharge type and channel of one stored recharge log record into
 * a response entry.
 */
using TorroRex.Entities.Database.Models.RechargeServices;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class RechargeLogEntryDTO
    {
        public string TradeTime { get; set; }
        public decimal Amount { get; set; }
        public string RechargeType { get; set; }
        public string Channel { get; set; }

        /// <summary>
        /// record is read directly, so a null record throws NullReferenceException, and Amount is
        /// copied with no unit conversion.
        /// </summary>
        public RechargeLogEntryDTO(RechargeLogRecord record)
        {
            TradeTime = record.TradeTime;
            Amount = record.Amount;
            RechargeType = record.RechargeType;
            Channel = record.Channel;
        }
    }
}

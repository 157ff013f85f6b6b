/*
 * Holds one balance type with the amounts before and after a recharge.
 */
namespace TorroRex.Entities.Database.Models.RechargeServices
{
    public class RechargeBalanceInfo
    {
        public string BalanceType { get; set; }
        public decimal OldBalanceAmt { get; set; }
        public decimal NewBalanceAmt { get; set; }
    }
}

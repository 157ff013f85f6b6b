/*
 * A balance type with its amount before and after an adjustment, both as whole numbers.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.ArServices
{
    public class AdjustmentInfo
    {
        public string BalanceType { get; set; }
        public long OldBalanceAmt { get; set; }
        public long NewBalanceAmt { get; set; }
    }
}

/*
 * One grant of a free unit: its amounts, its start and end times as strings, and its origin
 * offering.
 */
namespace TorroRex.Entities.Database.Models.AccountServices
{
    public class QueryBalanceAndFreeUnitRspMsgFreeUnitDetail
    {
        public long InitialAmount { get; set; }
        public long CurrentAmount { get; set; }
        public string EffectiveTime { get; set; }
        public string ExpireTime { get; set; }
        public FreeUnitOrigin Origin { get; set; }
        /// <summary>
        /// EffectiveDate and ExpireDate are read-only aliases that return the time strings
        /// unchanged, without parsing them.
        /// </summary>
        public string EffectiveDate => EffectiveTime;
        public string ExpireDate => ExpireTime;
    }
}

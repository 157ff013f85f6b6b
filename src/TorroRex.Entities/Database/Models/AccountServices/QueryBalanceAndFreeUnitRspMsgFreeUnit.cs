/*
 * One free-unit type in a balance response, with its initial and unused totals and a breakdown of
 * each grant in Detail.
 */
namespace TorroRex.Entities.Database.Models.AccountServices
{
    public class QueryBalanceAndFreeUnitRspMsgFreeUnit
    {
        public string TypeId { get; set; }
        public string TypeName { get; set; }
        public string MeasureUnit { get; set; }
        public long TotalInitialAmount { get; set; }
        public long TotalUnusedAmount { get; set; }
        public QueryBalanceAndFreeUnitRspMsgFreeUnitDetail[] Detail { get; set; }
    }
}

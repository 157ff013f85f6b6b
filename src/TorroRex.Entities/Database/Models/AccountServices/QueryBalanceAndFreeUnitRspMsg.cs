/*
 * A balance query response: the base response message fields, plus the account balance and an
 * array of free units.
 */
namespace TorroRex.Entities.Database.Models.AccountServices
{
    public class QueryBalanceAndFreeUnitRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public BalanceAccount Account { get; set; }
        public QueryBalanceAndFreeUnitRspMsgFreeUnit[] FreeUnits { get; set; }
    }
}

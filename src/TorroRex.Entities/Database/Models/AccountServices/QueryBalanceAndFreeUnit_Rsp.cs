/*
 * Outer wrapper whose single property holds the balance query response message.
 */
namespace TorroRex.Entities.Database.Models.AccountServices
{
    public class QueryBalanceAndFreeUnit_Rsp
    {
        public QueryBalanceAndFreeUnitRspMsg QueryBalanceAndFreeUnitRspMsg { get; set; }
    }
}

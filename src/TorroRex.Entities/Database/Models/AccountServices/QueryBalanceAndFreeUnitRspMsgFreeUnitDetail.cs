namespace TorroRex.Entities.Database.Models.AccountServices
{
    public class QueryBalanceAndFreeUnitRspMsgFreeUnitDetail
    {
    }
}

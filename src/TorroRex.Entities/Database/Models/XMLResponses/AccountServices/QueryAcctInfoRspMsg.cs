/*
 * Account query response: the common header plus one account.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.AccountServices
{
    public class QueryAcctInfoRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public QueryAcctInfoAccount Account { get; set; }
    }
}

/*
 * Envelope holding the account query response message.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.AccountServices
{
    public class QueryAcctInfo_Rsp
    {
        public QueryAcctInfoRspMsg QueryAcctInfoRspMsg { get; set; }
    }
}

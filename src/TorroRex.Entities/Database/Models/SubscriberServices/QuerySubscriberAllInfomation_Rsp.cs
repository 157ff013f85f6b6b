/*
 * Envelope that wraps one all-information subscriber query response message.
 */
namespace TorroRex.Entities.Database.Models.SubscriberServices
{
    public class QuerySubscriberAllInfomation_Rsp
    {
        public QuerySubAllInfoRspMsg QuerySubAllInfoRspMsg { get; set; }
    }
}

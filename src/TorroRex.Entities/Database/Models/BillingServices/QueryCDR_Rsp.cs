/*
 * Outer wrapper whose single property holds the call record response message.
 */
namespace TorroRex.Entities.Database.Models.BillingServices
{
    public class QueryCDR_Rsp
    {
        public QueryCDRRspMsg QueryCDRRspMsg { get; set; }
    }
}

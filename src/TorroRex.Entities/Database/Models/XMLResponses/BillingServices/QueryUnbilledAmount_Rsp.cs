/*
 * Envelope holding the unbilled amount response message.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BillingServices
{
    public class QueryUnbilledAmount_Rsp
    {
        public QueryUnbilledAmountRspMsg QueryUnbilledAmountRspMsg { get; set; }
    }
}

/*
 * Unbilled amount response: the common header plus an array of unbilled items.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BillingServices
{
    public class QueryUnbilledAmountRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public UnbilledAmountItem[] UnbilledAmount { get; set; }
    }
}

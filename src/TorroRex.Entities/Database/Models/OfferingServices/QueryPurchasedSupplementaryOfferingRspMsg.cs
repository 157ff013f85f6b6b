/*
 * A response message that adds an array of PurchasedOffering entries, named SupplementaryOffering,
 * to BaseResponseMessage.
 */
namespace TorroRex.Entities.Database.Models.OfferingServices
{
    public class QueryPurchasedSupplementaryOfferingRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public PurchasedOffering[] SupplementaryOffering { get; set; }
    }
}

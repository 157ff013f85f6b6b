/*
 * A response message that adds a single PurchasedOffering as PrimaryOffering to
 * BaseResponseMessage.
 */
namespace TorroRex.Entities.Database.Models.OfferingServices
{
    public class QueryPurchasedPrimaryOfferingRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public PurchasedOffering PrimaryOffering { get; set; }
    }
}

/*
 * Wraps the query response message for purchased supplementary offerings in one property.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.OfferingServices
{
    public class QueryPurchasedSupplementaryOffering_Rsp
    {
        public QueryPurchasedSupplementaryOfferingRspMsg QueryPurchasedSupplementaryOfferingRspMsg { get; set; }
    }
}

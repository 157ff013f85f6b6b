/*
 * An outer wrapper whose single property holds a QueryPurchasedSupplementaryOfferingRspMsg
 * message.
 */
namespace TorroRex.Entities.Database.Models.OfferingServices
{
    public class QueryPurchasedSupplementaryOffering_Rsp
    {
        public QueryPurchasedSupplementaryOfferingRspMsg QueryPurchasedSupplementaryOfferingRspMsg { get; set; }
    }
}

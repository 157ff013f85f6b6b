/*
 * An outer wrapper whose single property holds a QueryPurchasedPrimaryOfferingRspMsg.
 */
namespace TorroRex.Entities.Database.Models.OfferingServices
{
    public class QueryPurchasedPrimaryOffering_Rsp
    {
        public QueryPurchasedPrimaryOfferingRspMsg QueryPurchasedPrimaryOfferingRspMsg { get; set; }
    }
}

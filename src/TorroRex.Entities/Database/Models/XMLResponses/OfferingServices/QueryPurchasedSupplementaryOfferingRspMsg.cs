/*
 * Adds nothing to the class of the same name that it inherits from another namespace.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.OfferingServices
{
    public class QueryPurchasedSupplementaryOfferingRspMsg : TorroRex.Entities.Database.Models.OfferingServices.QueryPurchasedSupplementaryOfferingRspMsg
    {
    }
}

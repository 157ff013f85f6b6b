/*
 * An outer wrapper whose single property holds a QueryAvailablePrimaryOfferingRspMsg.
 */
namespace TorroRex.Entities.Database.Models.OfferingServices
{
    public class QueryAvailablePrimaryOffering_Rsp
    {
        public QueryAvailablePrimaryOfferingRspMsg QueryAvailablePrimaryOfferingRspMsg { get; set; }
    }
}

/*
 * An outer wrapper whose single property holds the ChangePrimaryOfferingRspMsg message.
 */
namespace TorroRex.Entities.Database.Models.OfferingServices
{
    public class ChangePrimaryOffering_Rsp
    {
        public ChangePrimaryOfferingRspMsg ChangePrimaryOfferingRspMsg { get; set; }
    }
}

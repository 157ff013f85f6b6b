/*
 * An outer wrapper whose single property holds a ChangeSupplementaryOfferingRspMsg message.
 */
namespace TorroRex.Entities.Database.Models.OfferingServices
{
    public class ChangeSupplementaryOffering_Rsp
    {
        public ChangeSupplementaryOfferingRspMsg ChangeSupplementaryOfferingRspMsg { get; set; }
    }
}

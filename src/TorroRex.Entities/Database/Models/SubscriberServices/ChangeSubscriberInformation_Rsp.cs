/*
 * Envelope that holds a single change subscriber info response message.
 */
namespace TorroRex.Entities.Database.Models.SubscriberServices
{
    public class ChangeSubscriberInformation_Rsp
    {
        public ChangeSubInfoRspMsg ChangeSubInfoRspMsg { get; set; }
    }
}

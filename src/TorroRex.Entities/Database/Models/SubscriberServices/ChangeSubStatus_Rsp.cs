/*
 * Envelope that wraps a single change status response message.
 */
namespace TorroRex.Entities.Database.Models.SubscriberServices
{
    public class ChangeSubStatus_Rsp
    {
        public ChangeSubStatusRspMsg ChangeSubStatusRspMsg { get; set; }
    }
}

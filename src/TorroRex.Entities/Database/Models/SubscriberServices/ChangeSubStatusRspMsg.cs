/*
 * Change status response message that holds only the fields of the shared base response.
 */
namespace TorroRex.Entities.Database.Models.SubscriberServices
{
    public class ChangeSubStatusRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
    }
}

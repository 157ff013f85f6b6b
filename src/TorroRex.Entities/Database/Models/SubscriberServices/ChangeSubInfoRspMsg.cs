/*
 * Change subscriber info response message that adds nothing to the shared base response.
 */
namespace TorroRex.Entities.Database.Models.SubscriberServices
{
    public class ChangeSubInfoRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {

    }
}

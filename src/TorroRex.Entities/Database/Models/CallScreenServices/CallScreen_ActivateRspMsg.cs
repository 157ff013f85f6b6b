/*
 * Adds nothing to the base response message; it only names the activate response.
 */
namespace TorroRex.Entities.Database.Models.CallScreenServices
{
    public class CallScreen_ActivateRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
    }
}

/*
 * Adds nothing to the base response message; it only names the deactivate response.
 */
namespace TorroRex.Entities.Database.Models.CallScreenServices
{
    public class CallScreen_DeactivateRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
    }
}

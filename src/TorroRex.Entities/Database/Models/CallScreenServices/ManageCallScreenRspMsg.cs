/*
 * Adds nothing to the base response message; it only names the manage response.
 */
namespace TorroRex.Entities.Database.Models.CallScreenServices
{
    public class ManageCallScreenRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
    }
}

/*
 * Deactivation response message that adds nothing to BaseResponseMessage.
 */
namespace TorroRex.Entities.Database.Models.Huawei
{
    public class DeactivateSubRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
    }
}

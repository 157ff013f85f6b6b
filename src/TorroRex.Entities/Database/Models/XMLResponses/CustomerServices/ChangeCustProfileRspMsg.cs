/*
 * Customer profile change response that carries only the common header.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.CustomerServices
{
    public class ChangeCustProfileRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
    }
}

/*
 * FNF group response that carries only the common response header.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BlueServices
{
    public class FNFGroupRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
    }
}

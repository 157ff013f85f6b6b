/*
 * Credit-limit change response that carries only the common response header.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.AccountServices
{
    public class ChangeCreditLimitRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {

    }
}

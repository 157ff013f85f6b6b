/*
 * Payment relation response that carries only the common response header.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BlueServices
{
    public class PaymentRelationRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
    }
}

/*
 * A payment response message: the common result header plus the payment result.
 */
namespace TorroRex.Entities.Database.Models.ArServices
{
    public class PaymentResultMsg
    {
        public TorroRex.Entities.Database.Models.XMLResponses.Common.ResultHeader ResultHeader { get; set; }
        public PaymentResult PaymentResult { get; set; }
    }
}

/*
 * Envelope holding the payment relation response message.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BlueServices
{
    public class PaymentRelation_Rsp
    {
        public PaymentRelationRspMsg PaymentRelationRspMsg { get; set; }
    }
}

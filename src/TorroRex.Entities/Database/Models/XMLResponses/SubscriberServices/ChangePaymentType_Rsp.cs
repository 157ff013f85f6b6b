/*
 * Wraps the payment type change response message in one property.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.SubscriberServices
{
    public class ChangePaymentType_Rsp
    {
        public ChangePaymentTypeRspMsg ChangePaymentTypeRspMsg { get; set; }
    }
}

/*
 * A response message that adds a SubmitOrderResponse to the common BaseResponseMessage fields.
 */
namespace TorroRex.Entities.Database.Models.OfferingServices
{
    public class ChangePrimaryOfferingRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public SubmitOrderResponse SubmitOrderResponse { get; set; }
    }
}

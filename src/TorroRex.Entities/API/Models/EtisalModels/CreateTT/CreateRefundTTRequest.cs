/*
 * Ticket creation request that adds refund details to every CreateTTRequest field.
 */
namespace TorroRex.Entities.API.Models.EtisalModels.CreateTT
{
    public class CreateRefundTTRequest : CreateTTRequest
    {
        public RefundAdditionalFields AdditionalFields { get; set; }
    }
}

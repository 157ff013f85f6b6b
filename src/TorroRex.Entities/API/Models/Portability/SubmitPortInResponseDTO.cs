/*
 * Extends BaseActivationResponseDTO with an order id and an operator string.
 */
namespace TorroRex.Entities.API.Models.Portability
{
    public class SubmitPortInResponseDTO : BaseActivationResponseDTO
    {
        public int OrderId { get; set; }
        public string Operator { get; set; }
    }
}

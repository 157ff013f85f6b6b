/*
 * Confirmation input made of the checkout id to confirm and the payment entity type.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.HyperPayModels
{
    public class ConfirmHyperPayRequest
    {
        public string CheckoutId { get; set; }
        public HyperPayEntityType EntityType { get; set; }
    }
}

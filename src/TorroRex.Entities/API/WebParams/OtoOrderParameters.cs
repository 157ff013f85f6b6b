/*
 * Order query adding optional client id, order type and payment status filters to the shared
 * fields.
 */
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.WebParams
{
    public class OtoOrderParameters : WebParameters
    {
        public int? ClientId { get; set; }
        public OrderType? Type { get; set; }
        public DeliveryPaymentStatus? PaymentStatus { get; set; }
    }
}

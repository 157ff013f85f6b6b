/*
 * Reuses the PayFortQueryBase fields unchanged, adding no members of its own.
 */
using TorroRex.Entities.API.Models.PaymentModels.Base;

namespace TorroRex.Entities.API.Models.PaymentModels.Requests
{
    public class ConfirmPaymentPayfortRequest : PayFortQueryBase
    {
    }
}

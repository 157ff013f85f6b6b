/*
 * Adds a list of per-payment status responses to the base id and result.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.HyperPayModels
{
    public class PaymentDetailsResponse : BaseHyperPayResponse
    {
        public List<StatusResponse> Payments { get; set; }
    }
}

/*
 * Extends the base request with a subscription type for a new SIM.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.SematiModels.IndividualService
{
    public class RequestNewSimModel : BaseIndividualServiceRequestModel
    {
        public PaymentType SubscriptionType { get; set; }
    }
}

/*
 * Extends the base request with AbsherToken and a subscription type for a new-number query.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.SematiModels.IndividualService
{
    public class QueryNewMobileNumberModel : BaseIndividualServiceRequestModel
    {
        public string AbsherToken { get; set; }
        public PaymentType SubscriptionType { get; set; }
    }
}

/*
 * Describes a subscribed primary plan by plan id, offering id, name, price and payment type, with
 * its effective and expiry dates held as strings rather than DateTime.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PlanModels.PrimaryPlans
{
    public class PrimaryPlanSubscribtionDetail
    {
        public int PlanId { get; set; }
        public string OfferingId { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public PaymentType PaymentType { get; set; }
        public string EffectiveDate { get; set; }
        public string ExpireDate { get; set; }
    }
}

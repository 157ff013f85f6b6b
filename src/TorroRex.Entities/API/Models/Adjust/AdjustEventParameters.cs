using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.Adjust
{
    public class AdjustEventParameters
    {
        public AdjustEvent Event { get; set; }
        public int ClientId { get; set; }
        public PaymentType PaymentType { get; set; }
        public bool IsHybrid { get; set; }
        public int OrderId { get; set; }
        public bool IsGuest { get; set; }
        public string Msisdn { get; set; }
        public string PlanName { get; set; }
        public string OfferingId { get; set; }

        public AdjustEventParameters()
        {
        }

        public AdjustEventParameters(AdjustEvent adjustEvent, PaymentType paymentType, bool isHybrid, int clientId, int orderId, bool isGuest, string msisdn, string planName = null, string offeringId = null)
        {
            Event = adjustEvent;
            PaymentType = paymentType;
            IsHybrid = isHybrid;
            ClientId = clientId;
            OrderId = orderId;
            IsGuest = isGuest;
            Msisdn = msisdn;
            PlanName = planName;
            OfferingId = offeringId;
        }
    }
}

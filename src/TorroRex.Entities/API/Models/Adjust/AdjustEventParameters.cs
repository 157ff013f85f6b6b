/*
 * Carries one tracking event: typed properties plus a string dictionary of callback parameters.
 * Each constructor adds its own keys. The three constructors that take arguments all chain to the
 * basic one, so client_id, and msisdn when non-empty, are always in the dictionary. Derived
 * classes add further keys after their base constructor has run.
 */
using System.Collections.Generic;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.Adjust
{
    public class AdjustEventParameters
    {
        public AdjustEvent Event { get; set; }
        public int ClientId { get; set; }
        public int OrderId { get; set; }
        public string Msisdn { get; set; }
        public float? Revenue { get; set; }
        /// <summary>
        /// Initialized here, so the parameterless constructor and object initializers also start
        /// with an empty, non-null dictionary.
        /// </summary>
        public Dictionary<string, string> CallbackParameters { get; set; } = new Dictionary<string, string>();
        public PaymentType PaymentType { get; set; }
        public bool IsHybrid { get; set; }
        public bool IsGuest { get; set; }
        public string PlanName { get; set; }
        public string OfferingId { get; set; }

        public AdjustEventParameters()
        {
        }

        public AdjustEventParameters(AdjustEvent adjustEvent, int clientId, string msisdn, float? revenue = null)
        {
            Event = adjustEvent;
            ClientId = clientId;
            Msisdn = msisdn;
            Revenue = revenue;
            CallbackParameters["client_id"] = clientId.ToString();
            // A null or empty msisdn leaves the key out rather than storing an empty value.
            if (!string.IsNullOrEmpty(msisdn))
                CallbackParameters["msisdn"] = msisdn;
        }

        /// <summary>
        /// This overload writes payment_type and is_hybrid only as dictionary keys; the PaymentType
        /// and IsHybrid properties keep their defaults.
        /// </summary>
        public AdjustEventParameters(AdjustEvent adjustEvent, PaymentType paymentType, bool isHybrid, int clientId, int orderId, bool? isESIM, string msisdn, float? amount = null, string details = null)
            : this(adjustEvent, clientId, msisdn, amount)
        {
            OrderId = orderId;
            CallbackParameters["payment_type"] = paymentType.ToString();
            CallbackParameters["is_hybrid"] = isHybrid.ToString();
            // An order id of 0 means no order, so the key is left out; orderId 57 stores "57".
            if (orderId != 0)
                CallbackParameters["order_id"] = orderId.ToString();
            if (isESIM.HasValue)
                CallbackParameters["is_esim"] = isESIM.Value.ToString();
            if (!string.IsNullOrEmpty(details))
                CallbackParameters["details"] = details;
        }

        /// <summary>
        /// The opposite of the previous overload: it sets the typed properties but adds no
        /// dictionary keys beyond client_id and msisdn. A plain bool sixth argument with only
        /// string extras binds here. A bool? sixth argument, or a numeric amount, selects the
        /// previous overload instead.
        /// </summary>
        public AdjustEventParameters(AdjustEvent adjustEvent, PaymentType paymentType, bool isHybrid, int clientId, int orderId, bool isGuest, string msisdn, string planName = null, string offeringId = null)
            : this(adjustEvent, clientId, msisdn)
        {
            OrderId = orderId;
            PaymentType = paymentType;
            IsHybrid = isHybrid;
            IsGuest = isGuest;
            PlanName = planName;
            OfferingId = offeringId;
        }
    }
}

/*
 * Summary of a SIM delivery order: ids, number, SIM type, delivery type, nullable payment status
 * and customer details. The customer is passed in separately rather than derived from the order,
 * so the caller decides which contact data it carries.
 */
using TorroRex.Entities.API.Models.OTOModels.RequestModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class SimOrderView
    {
        public int Id { get; set; }
        public string OrderId { get; set; }
        public string MSISDN { get; set; }
        public SimType SimType { get; set; }
        public PickupType DeliveryType { get; set; }
        public DeliveryPaymentStatus? PaymentStatus { get; set; }
        public RequestCustomer Customer { get; set; }

        public SimOrderView(OtoOrder order, RequestCustomer customer)
        {
            Id = order.Id;
            OrderId = order.OtoOrderId;
            MSISDN = order.MSISDN;
            SimType = order.SimType;
            DeliveryType = order.DeliveryType;
            PaymentStatus = order.PaymentStatus;
            Customer = customer;
        }
    }
}

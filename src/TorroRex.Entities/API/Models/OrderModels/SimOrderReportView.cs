/*
 * Holds one flat row of SIM order data: order ids, SIM numbers, client contact, SIM and delivery
 * types, payment status and dates, which OrderReportXlsModel turns into a spreadsheet row.
 * PaymentStatus and ActivationDateTime are nullable, so a row can lack either.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.OrderModels
{
    public class SimOrderReportView
    {
        public int Id { get; set; }
        public string OtoOrderId { get; set; }
        public string MSISDN { get; set; }
        public string ICCID { get; set; }
        public int ClientId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public SimType SimType { get; set; }
        public PickupType DeliveryType { get; set; }
        public DeliveryPaymentStatus? PaymentStatus { get; set; }
        public DateTime AddedDate { get; set; }
        public DateTime? ActivationDateTime { get; set; }
    }
}

/*
 * Carries the settings for a recurring payment: payer name, MSISDN, email, amount, optional start
 * and end dates, payment method and HyperPay entity type. MonthlyDate is a bool here, while
 * RecurringPaymentSummaryResponse exposes MonthlyDate as a nullable DateTime.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PaymentModels.Requests
{
    public class RecurringPaymentRequest
    {
        public string Name { get; set; }
        public string Msisdn { get; set; }
        public string Email { get; set; }
        public decimal Amount { get; set; }
        public bool MonthlyDate { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public PaymentMethod PaymentMethod { get; set; }
        public HyperPayEntityType EntityType { get; set; }
    }
}

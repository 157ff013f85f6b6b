/*
 * Projects a RecurringPayment entity into a summary of id, name, MSISDN, amount, account type,
 * monthly date, status and enabled flag, and stores the requested language next to them. Unlike
 * the offer and operator views, it picks no English or Arabic text; the language is only recorded
 * in the Language property for the caller to use.
 */
using System;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PaymentModels.Responses
{
    public class RecurringPaymentSummaryResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Msisdn { get; set; }
        public decimal Amount { get; set; }
        public string AccountType { get; set; }
        public DateTime? MonthlyDate { get; set; }
        public RecurringPaymentStatus Status { get; set; }
        public bool IsEnabled { get; set; }
        public ServiceLanguage Language { get; set; }

        public RecurringPaymentSummaryResponse(RecurringPayment recurringPayment, ServiceLanguage language)
        {
            Id = recurringPayment.Id;
            Name = recurringPayment.Name;
            Msisdn = recurringPayment.Msisdn;
            Amount = recurringPayment.Amount;
            AccountType = recurringPayment.AccountType;
            MonthlyDate = recurringPayment.MonthlyDate;
            Status = recurringPayment.Status;
            IsEnabled = recurringPayment.IsEnabled;
            Language = language;
        }
    }
}

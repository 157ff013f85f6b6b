/*
 * Models a stored recurring payment and builds a new one from an incoming request. The request
 * constructor copies the request's name, email, amount, date range, entity type and payment
 * method, and strips the country code from the phone number. It records the creator as both
 * creator and adder, stamps the UTC creation time, and starts the payment as Pending and enabled.
 * The monthly date is passed in by the caller rather than read from the request.
 */
using System;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class RecurringPayment
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Msisdn { get; set; }
        public int ClientId { get; set; }
        public int CreatorId { get; set; }
        public int? AddedBy { get; set; }
        public DateTime AddedDate { get; set; }
        public string Email { get; set; }
        public decimal Amount { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime? MonthlyDate { get; set; }
        public DateTime? ExpectedMonthlyDate { get; set; }
        public DateTime? LastApprovalDate { get; set; }
        public RecurringPaymentStatus Status { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsDeleted { get; set; }
        public string AccountType { get; set; }
        public string OfferingId { get; set; }
        public HyperPayEntityType EntityType { get; set; }
        public PaymentMethod InstrumentPaymentMethod { get; set; }
        public string RegistrationId { get; set; }
        /// <summary>
        /// Read-only alias that returns RegistrationId, so changing RegistrationId changes this
        /// value too.
        /// </summary>
        public string HyperPayRegistrationId => RegistrationId;
        public string CardholderInitiatedTransactionID { get; set; }
        public int? LastTransactionPaymentId { get; set; }

        public RecurringPayment()
        {
        }

        public RecurringPayment(RecurringPaymentRequest request, int clientId, int creatorId, DateTime monthlyDate)
        {
            Name = request.Name;
            Msisdn = request.Msisdn.RemoveCountryCode();
            ClientId = clientId;
            CreatorId = creatorId;
            AddedBy = creatorId;
            AddedDate = DateTime.UtcNow;
            Email = request.Email;
            Amount = request.Amount;
            StartDate = request.StartDate;
            EndDate = request.EndDate;
            MonthlyDate = monthlyDate;
            // ExpectedMonthlyDate, LastApprovalDate, AccountType, OfferingId, RegistrationId and
            // LastTransactionPaymentId are not set here and stay null, and IsDeleted stays false.
            Status = RecurringPaymentStatus.Pending;
            IsEnabled = true;
            EntityType = request.EntityType;
            InstrumentPaymentMethod = request.PaymentMethod;
        }
    }
}

using Hangfire;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.HyperPayModels;
using TorroRex.Entities.API.Models.PaymentModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.API.Models.PaymentModels.Responses;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IHyperPayService
    {
        /// <summary>
        /// Create HyperPay Checkout ID.
        /// This functionality will be done 
        /// in two different scenarios. The first scenario
        /// is a one time payment which will be called
        /// from mobile app please pass recurrent is false.
        /// The second scenario is a saving a master/visa card
        /// for subscription in the app from BSS1.
        /// This will be called from mobile app, will pass 
        /// recurrent is true.
        /// </summary>
        Task<CheckOutResponse> CreatePayment(CreateHyperPayRequest request, int? clientId, ServiceLanguage language, DeviceType deviceType);
        /// <summary>
        /// Get payment status
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<ConfirmHyperPayResponse> GetStatus(ConfirmHyperPayRequest request, int clientId, ServiceLanguage serviceLanguage);
        Task<ConfirmHyperPayResponse> GetPaymentDetails(Payment paymentRecord, int clientId, ServiceLanguage serviceLanguage);
        /// <summary>
        /// Decrypt and output the response obtained from
        /// the HyperPay Gateway or hybris
        /// </summary>
        /// <param name="request"></param>
        Task DecryptStatus(CheckStatusRequest request,string iv, string authTag, ServiceLanguage language);
        Task<BaseListResponse<PaymentDTO>> GetAllByClient(int? clientId);

        /// <summary>
        /// Update statuses for all pending payments
        /// </summary>
        Task UpdateStatusForAllPending();

        /// <summary>
        /// Refund any payment
        /// Enqueues payment for refund if PSP is unavailable
        /// </summary>
        /// <param name="payment">Paiment to be refunded</param>
        /// <returns></returns>
        Task Refund(Payment payment);

        /// <summary>
        /// Retries failed refunds
        /// No need to wait for refund calls to execute
        /// is's fire&forget task
        /// </summary>
        [DisableConcurrentExecution(timeoutInSeconds: 82800)]
       
        Task RetryRefund();

        /// <summary>
        /// Create HyperPay Checkout ID.
        /// This functionality will be done for adding recurring payment with new card
        /// <param name="request"></param>
        /// <param name="clientId"></param>
        /// </summary>
        Task<InitialPaymentResponse> InitializeRecurringPayment(RecurringPaymentRequest request, int clientId);
        /// <summary>
        /// Get the status of InitializeRecurringPayment Payment, and tokenize the card if Success
        /// <param name="request"></param>
        /// <param name="clientId"></param>
        /// </summary>
        Task<ConfirmHyperPayResponse> CompleteInitializeRecurringPayment(CompleteInitialPaymentRequest request, int clientId);
        /// <summary>
        /// get all the Recurring payments related to the logged in user
        /// </summary>
        /// <param name="creatorId"></param>
        /// <param name="language"></param>
        Task<IEnumerable<RecurringPaymentSummaryResponse>> GetAllRecurringPayments(int creatorId, ServiceLanguage language);
        /// <summary>
        /// Add Recurring Payment
        /// </summary>
        /// <param name="recurringPayment"></param>
        Task<RecurringPayment> AddRecurringPayment(RecurringPayment recurringPayment);
        /// <summary>
        /// Get the Monthly Date Of Next Payment
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="msisdn"></param>
        /// <param name="setForNextMonth"></param>
        /// <param name="now"></param>
        Task<DateTime> GetMonthlyDateOfNextPayment(DateTime? startDate, DateTime? endDate, string msisdn, bool setForNextMonth = false, DateTime? now = null);
        /// <summary>
        /// Enable, Pause or RefreshPaymentDate.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="clientId"></param>
        /// <param name="language"></param>
        Task<RecurringPaymentSummaryResponse> UpdateRecurringPaymentStaus(UpdateRecurringPaymentStatus request, int clientId , ServiceLanguage language);
        /// <summary>
        /// mark RecurringPayment as deleted
        /// </summary>
        /// <param name="id"></param>
        /// <param name="clientId"></param>
        Task SoftDeleteRecurringPayment(int id, int clientId);

        /// <summary>
        /// Delete All RecurringPayment
        /// </summary>
        /// <param name="clientId"></param>
        Task SoftDeleteRecurringPaymentFromAllAccounts(int clientId);

        /// <summary>
        /// See HyperPayService.MakeRecurringPayment()
        /// </summary>
        [DisableConcurrentExecution(timeoutInSeconds: 82800)]
       
        Task MakeRecurringPayment();
    }
}

/*
 * Follows up HyperPay payments. An encrypted webhook notification is checked, decrypted through
 * the encryption service's GCM routine and matched to a stored payment by its merchant reference.
 * The match then either schedules a delayed Hangfire status update or marks the payment refunded.
 * RefundPayment first fills in a missing gateway payment id by querying details by merchant
 * reference, then posts the refund and saves the Refunded status. RetryCheckStatus re-queries
 * details for a payment that is still Initiated, and stops with Failed once three queries have
 * thrown. All three methods keep their state only in the payment repository.
 */
#region

using System;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Threading.Tasks;
using Hangfire;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.HyperPayModels;
using TorroRex.Entities.Constants;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Services.Services.Contracts;

#endregion

namespace TorroRex.Services.Services
{
    public partial class HyperPayService : BaseHyperPayService, IHyperPayService
    {
        #region Methods

        #region Public

        /// <summary>
        /// Only a missing iv or authTag, or a null or empty body, throws to the caller. After that
        /// point every error, including undecryptable text or bad JSON, is logged in the catch
        /// below and the method returns normally.
        /// </summary>
        public async Task DecryptStatus(string iv, string authTag,
            CheckStatusRequest request, ServiceLanguage serviceLanguage)
        {
            if (string.IsNullOrEmpty(iv) || string.IsNullOrEmpty(authTag))
            {
                throw new KSAException(KSAExceptionCode.HyperPay.InvalidAuthTag);
            }
            Logger.LogTrace($"Status callback request iv: {iv}");
            Logger.LogTrace($"Status callback request authTag: {authTag}");
            if (request is null || string.IsNullOrEmpty(request?.EncryptedBody))
            {
                throw new KSAException(KSAExceptionCode.General.InvalidRequest);
            }

            Logger.LogTrace($"Status callback request: {request.EncryptedBody}");
            Logger.LogTrace($"Status callback request: {JsonConvert.SerializeObject(request)}");

            try
            {
                var decryptedStatus = _encryptionService.DecryptGCM(request.EncryptedBody, iv, authTag);

                Logger.LogTrace($"Status callback response decrypted: {decryptedStatus}");

                var responseData =
                    JsonConvert.DeserializeObject<NotificationContent>(decryptedStatus);

                var paymentRecord = await _paymentRepository.GetByMerchantReference(responseData.Payload.MerchantTransactionId);
                // An unknown merchant reference is logged and ignored, so no job is scheduled and
                // nothing is saved.
                if (paymentRecord is null)
                {
                    Logger.LogError(@"Decrypted an unknown payment from HyperPay CallBack Endpoint.");
                    return;
                }

                // A payload not typed "RF" acts only on payments still Initiated or Failed. For
                // example, a non-"RF" payload for a Succeeded payment matches neither branch and
                // changes nothing.
                if (responseData.Payload.PaymentType != "RF"
                    && paymentRecord.Status is PaymentStatus.Initiated or PaymentStatus.Failed)
                {
                    // The status update is not applied here but deferred by CheckStatusDelay to a
                    // Hangfire job that receives this record and the decrypted payload.
                    var jobId = BackgroundJob.Schedule(() => UpdatePaymentStatus(paymentRecord, paymentRecord.ClientId, responseData.Payload, serviceLanguage),
                    _config.HyperPayConfig.CheckStatusDelay);

                    // The returned job id is saved on the payment record, tying the scheduled job
                    // to it.
                    paymentRecord.JobId = jobId;
                    await _paymentRepository.Update(paymentRecord);

                    Logger.LogTrace($"Scheduled job:{jobId} to update payment status from Hyperpay Webhook.");
                }
                else if (responseData.Payload.PaymentType == "RF" && paymentRecord.Status == PaymentStatus.Succeeded 
                    && responseData.Payload?.Result?.Code?.GetHyperPayStatus() == PaymentStatus.Succeeded)
                {
                    // This branch runs only for an "RF" payload on a Succeeded payment whose
                    // result code maps to Succeeded. Any other "RF" notification is ignored.
                    paymentRecord.Status = PaymentStatus.Refunded;
                    await _paymentRepository.Update(paymentRecord);
                    Logger.LogInformation($@"@DecryptStatus update payment id:{paymentRecord.Id} status to {paymentRecord.Status}");
                }
            }
            catch (Exception exception)
            {
                Logger.LogError(exception,
                    $@"Error while decrypting HyperPay status callback");
            }
        }

        public async Task RefundPayment(Payment payment)
        {
            if (payment is null)
            {
                throw new KSAException(KSAExceptionCode.Payment.PaymentNotExist);
            }

            // Payments in any status other than Succeeded return without contacting HyperPay.
            if (payment.Status != PaymentStatus.Succeeded)
            {
                return;
            }

            if (string.IsNullOrEmpty(payment.PaymentId))
            {
                try
                {
                    var queryParameter = ConstructQueryDetailsParams(payment.EntityType, payment.MerchantReference);
                    var paymentDetailsResponse = GetRequest<PaymentDetailsResponse>(
                    ConstructPaymentDetailsByMerchantRefUrl(queryParameter));
                    // If the details response lists no payments, PaymentId stays null and is still
                    // saved before the refund call.
                    payment.PaymentId = paymentDetailsResponse?.Payments?.FirstOrDefault()?.Id;
                    await _paymentRepository.Update(payment);
                }
                catch (Exception ex)
                {
                    // Only a 404 from the details request stops with PaymentNotExist. Other
                    // failures fall through, and the refund is attempted with whatever PaymentId
                    // is set.
                    if (ex is WebException && ((HttpWebResponse)(ex as WebException).Response).StatusCode == HttpStatusCode.NotFound)
                    {
                        throw new KSAException(KSAExceptionCode.Payment.PaymentNotExist);
                    }
                }
            }

            try
            {
                Logger.LogTrace("Refunding payment with Id: {id} started.", payment.Id);
                var response = PostRequest<BaseHyperPayResponse>(
                    ConstructRefundUrl(payment.PaymentId),
                    ConstructRefundParams(payment));
                Logger.LogTrace("Refunding payment with Id: {id} succeeded.", payment.Id);
                // The status changes only after PostRequest returns without throwing.
                payment.Status = PaymentStatus.Refunded;
                await _paymentRepository.Update(payment);
                Logger.LogInformation($@"@Refund update payment id:{payment.Id} status to {payment.Status}");
            }
            catch (Exception exception)
            {
                Logger.LogTrace(exception, $@"Error while refunding payment with Id: {payment.Id}");
                // Every failure in this block, including the repository update, surfaces as
                // FailedToRefund. The original exception goes only to the trace log.
                throw new KSAException(KSAExceptionCode.Payment.FailedToRefund);
            }
        }

        public async Task RetryCheckStatus(int paymentId)
        {
            var paymentRecord = await _paymentRepository.Find(paymentId);
            // Payments that are missing or no longer Initiated are left untouched, so a run after
            // another path has settled the status does nothing.
            if (paymentRecord is not null && paymentRecord.Status == PaymentStatus.Initiated)
            {
                Logger.LogTrace($"Background Job Running: Retry to check status for payment id:{paymentRecord.Id}");

                // max number of try
                if (paymentRecord.CheckStatusTrialCount >= 3)
                {
                    // The limit is checked before querying, so a payment gets three failed queries
                    // (counts 0, 1, 2) and is marked Failed on the fourth run.
                    paymentRecord.Status = PaymentStatus.Failed;
                    await _paymentRepository.Update(paymentRecord);
                    Logger.LogInformation($@"@RetryCheckStatus update payment id:{paymentRecord.Id} status to {paymentRecord.Status}");
                    return;
                }

                try
                {
                    Logger.LogTrace($"Call Get Payment Details for client Id :{paymentRecord.ClientId}");
                    await GetPaymentDetails(paymentRecord, paymentRecord.ClientId);
                }
                catch (Exception exception)
                {
                    // Only a thrown query increments the count and saves it. A query that returns
                    // normally leaves the count unchanged.
                    paymentRecord.CheckStatusTrialCount += 1;
                    await _paymentRepository.Update(paymentRecord);
                    
                    Logger.LogError($"Failed to check status of payment id: {paymentRecord.Id}, Error : {exception.Message}.");
                }
            }
        }
        #endregion

        #endregion
    }
}

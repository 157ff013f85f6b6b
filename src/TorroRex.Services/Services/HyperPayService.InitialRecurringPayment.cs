/*
 * Completes the first card payment that sets up a recurring payment. It checks that the recurring
 * payment belongs to the caller, reads the gateway status for the checkout, stores the result code
 * and message on the payment, and on success saves the card registration on the recurring payment.
 * Other outcomes either finish the payment as Reversed or Expired or schedule a Hangfire job. That
 * job runs RetryCompleteInitializeRecurringPayment, which calls CompleteInitializeRecurringPayment
 * again. Failed retries are counted in the payment's CheckStatusTrialCount, and a Pending payment
 * is marked Expired once that count reaches 3.
 */
using Hangfire;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.HyperPayModels;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.API.Models.PaymentModels.Responses;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.Constants;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Services.Contracts;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public partial class HyperPayService : BaseHyperPayService, IHyperPayService
    {
        public async Task<ConfirmHyperPayResponse> CompleteInitializeRecurringPayment(CompleteInitialPaymentRequest request, int clientId)
        {
            _logger.LogTrace("@CompleteInitializeRecurringPayment FE request: {data}", JsonConvert.SerializeObject(request));
            var recurringPayment = await _recurringPaymentRepository.Find(request.RecurringPaymentId);
            // A missing record and one added by another client raise the same exception, so
            // nothing else is read or written in either case.
            if (recurringPayment == null || recurringPayment.AddedBy != clientId)
            {
                throw new KSAException(KSAExceptionCode.Payment.RecurringPaymentNotFoundOrAlreadyExist);
            }


            (Payment paymentRecord, StatusResponse resultDetails) = await GetStatusBase(request);
            ValidatePaymentRecord(paymentRecord, clientId);

            // When the status response has no registration id, it is filled from the first entry
            // of the payment details. If the details or their payment list are absent, both the
            // registration id and the cardholder-initiated id stay null.
            if (resultDetails.RegistrationId is null)
            {
                PaymentDetailsResponse paymentDetailsResponse = await GetPaymentDetailsBase(paymentRecord);
                resultDetails.RegistrationId = paymentDetailsResponse?.Payments?.FirstOrDefault()?.RegistrationId;
                resultDetails.ResultDetails = new ResultDetails() { CardholderInitiatedTransactionID = paymentDetailsResponse?.Payments?.FirstOrDefault()?.ResultDetails?.CardholderInitiatedTransactionID };
            }

            _logger.LogTrace("Payment record is valid {clientId}", clientId);
            BaseHyperPayResponse transactionResultDetails = resultDetails;
            // This check comes before any field is changed, so an empty result description leaves
            // the payment record untouched.
            if (string.IsNullOrEmpty(transactionResultDetails?.Result?.Description))
            {
                throw new KSAException(KSAExceptionCode.HyperPay.EmptyTransactionMessage);
            }
            paymentRecord.TransactionStatus = transactionResultDetails?.Result?.Code;
            paymentRecord.TransactionMessage = transactionResultDetails?.Result?.Description;
            
            // The mapped result code chooses one of three paths: Completed, Reversed or Expired as
            // final outcomes, and anything else as a possible retry.
            if (transactionResultDetails?.Result?.Code?.GetHyperPayStatus() == PaymentStatus.Completed)
            {
                paymentRecord.Status = PaymentStatus.Completed;
                paymentRecord.PaymentId = transactionResultDetails.Id;
                // The payment is saved as Completed before the refund and the brand check. A brand
                // mismatch below therefore leaves the payment Completed while the recurring
                // payment stays incomplete.
                await _paymentRepository.Update(paymentRecord);
                _logger.LogInformation($"@CompleteInitializeRecurringPayment update payment id:{paymentRecord.Id} status to {paymentRecord.Status}");

                // A refund failure is only logged, so it does not stop the registration from being
                // stored.
                try
                {
                    await Refund(paymentRecord);
                }
                catch (Exception ex)
                {
                    _logger.LogTrace(ex, $"@CompleteInitializeRecurringPayment Failed to refund payment id: {paymentRecord.Id} for recurring payment id: {recurringPayment.Id}");
                }

                // The brand must be "MADA" exactly when the entity type is RECURRING_MADA, and the
                // comparison is case-sensitive. For example, brand "VISA" with RECURRING_MADA
                // throws, and so does "MADA" with any other type.
                if (resultDetails.PaymentBrand == "MADA" && recurringPayment.EntityType != HyperPayEntityType.RECURRING_MADA ||
                    resultDetails.PaymentBrand != "MADA" && recurringPayment.EntityType == HyperPayEntityType.RECURRING_MADA)
                {
                    _logger.LogError($"Error @CompleteInitializeRecurringPayment invalid brand for creator: {clientId}, recurring id: { recurringPayment.Id}");
                    throw new KSAException(KSAExceptionCode.HyperPay.InvalidCardBrandSelectsForThisCountry);
                }

                recurringPayment.RegistrationId = resultDetails.RegistrationId;
                recurringPayment.CardholderInitiatedTransactionID = resultDetails.ResultDetails?.CardholderInitiatedTransactionID;
                recurringPayment.Status = RecurringPaymentStatus.Completed;
                await _recurringPaymentRepository.Update(recurringPayment);
                _logger.LogInformation($"@CompleteInitializeRecurringPayment is done successfully for creator: {clientId}");
            }
            else if (transactionResultDetails?.Result?.Code?.GetHyperPayStatus() == PaymentStatus.Reversed ||
                transactionResultDetails?.Result?.Code?.GetHyperPayStatus() == PaymentStatus.Expired)
            {
                // Reversed and Expired are final here. The payment status and gateway id are
                // saved, the recurring payment is left unchanged, and no retry is scheduled.
                _logger.LogInformation($"@CompleteInitializeRecurringPayment couldn't be completed for recurring payment id: {recurringPayment.Id}");
                paymentRecord.Status = transactionResultDetails.Result.Code.GetHyperPayStatus();
                paymentRecord.PaymentId = transactionResultDetails.Id;
                await _paymentRepository.Update(paymentRecord);
                _logger.LogInformation($"@CompleteInitializeRecurringPayment update payment id:{paymentRecord.Id} status to {paymentRecord.Status}");
            }
            else
            {
                //Complete Failure
                paymentRecord.Status = transactionResultDetails.Result.Code.GetHyperPayStatus();
                // Any other mapped status is saved without a gateway PaymentId.
                await _paymentRepository.Update(paymentRecord);
                _logger.LogInformation($"@CompleteInitializeRecurringPayment update payment id:{paymentRecord.Id} status to {paymentRecord.Status}");
                _logger.LogTrace($"Background Job Sat: Retry to CompleteInitializeRecurringPayment for payment id:{paymentRecord.Id} and recurring payment id: {recurringPayment.Id}");
                // A retry is scheduled only while fewer than 3 failed checks are counted, after
                // the configured interval. Hangfire serializes the job arguments, so the job gets
                // the payment and recurring payment as they were at this point.
                if(paymentRecord.CheckStatusTrialCount < 3)
                {
                    BackgroundJob.Schedule(() =>
                       RetryCompleteInitializeRecurringPayment(paymentRecord, recurringPayment),
                        _config.PaymentsBackgroundConfig.RetryCheckStatusInterval);
                }
            }
            // PaymentId comes from the gateway response, not from the payment record.
            return new ConfirmHyperPayResponse()
            {
                Status = paymentRecord.Status,
                AssociatedOrderId = paymentRecord.AssociatedOrderId,
                PaymentId = transactionResultDetails?.Id
            };
        }

        /// <summary>
        /// This method is the Hangfire job target. It acts only on a payment passed in as Pending
        /// and otherwise does nothing.
        /// </summary>
        public async Task RetryCompleteInitializeRecurringPayment(Payment payment, RecurringPayment recurringPayment)
        {
            if(payment != null && payment.Status == PaymentStatus.Pending)
            {
                _logger.LogTrace($"Background Job Running: Retry to complete recurring payment id:{recurringPayment.Id}");
                // Once 3 failed checks are counted, the payment is marked Expired instead of being
                // checked again.
                if (payment.CheckStatusTrialCount >= 3)
                {
                    payment.Status = PaymentStatus.Expired;
                    await _paymentRepository.Update(payment);
                    _logger.LogInformation($"@RetryCompleteInitializeRecurringPayment update payment id:{payment.Id} status to {payment.Status}");
                    _logger.LogTrace($"@RetryCompleteInitializeRecurringPayment: Expired payment id:{payment.Id}, recurring payment id: {recurringPayment.Id}");
                    return;
                }
                try
                {
                    // This builds a new request from the stored checkout id and uses the recurring
                    // payment's owner as the client id. An AddedBy with no value throws inside
                    // this try block and is counted like any other failure.
                    await CompleteInitializeRecurringPayment(new CompleteInitialPaymentRequest()
                    {
                        CheckoutId = payment.CheckoutId,
                        RecurringPaymentId = recurringPayment.Id,
                        EntityType = payment.EntityType
                    }, recurringPayment.AddedBy.Value);
                }
                catch (Exception ex)
                {
                    // Only thrown exceptions increase the count, for example from 2 to 3 so that
                    // the next run expires the payment. This method schedules no further job
                    // itself.
                    payment.CheckStatusTrialCount += 1;
                    await _paymentRepository.Update(payment);
                    _logger.LogError($"Failed to Retry Complete recurring payment id: {recurringPayment.Id}, Error : {ex.Message}.");
                }
            }
        }
    }
}

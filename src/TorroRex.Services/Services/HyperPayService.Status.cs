/*
 * Queries HyperPay for payment results, reconciles local payment records with them, and retries
 * refunds, as one part of the HyperPay service class. GetStatus and GetPaymentDetails fetch the
 * gateway result and pass it to UpdatePaymentStatus only while the record is Pending or
 * PartiallyPaid; otherwise they report the stored status. UpdateStatusForAllPending drives
 * GetPaymentDetails over recent pending HyperPay records, and RetryRefund pages NotRefunded
 * payments through Refund. The private helpers reject bad gateway codes, amounts and records by
 * throwing KSAException, and CompleteOrderProcess runs order completion inside one serializable
 * transaction.
 */
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.HyperPayModels;
using TorroRex.Entities.API.Models.PaymentModels.DTO;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Constants;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.PaymentModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.HyperPayModels;
using TorroRex.Entities.API.Models.OrderSummaryModels;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.CommitmentModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.API.Models.PlanModels;
using TorroRex.Entities.API.Models.PlanModels.PrimaryPlans;
using TorroRex.Entities.API.Models.RechargeDenominationModels.DTO;
using TorroRex.Entities.API.Models.RechargeDenominationModels.Requests;
using TorroRex.Entities.API.Models.UserModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Constants;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Extensions;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using RestSharp;
using TorroRex.Entities.API.Models.HyperPayModels;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using Hangfire;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.PaymentModels;
using TorroRex.Entities.API.Models.PaymentModels.DTO;
using TorroRex.Entities.API.WebParams.Base;
using Rest = RestSharp;

namespace TorroRex.Services.Services
{
    public partial class HyperPayService : BaseHyperPayService, IHyperPayService
    {
        #region GetStatus

        /// <summary>
        /// Looks the payment up by the request's checkout id, but builds the status query from the
        /// stored record's CheckoutId and ClientId. The query is encrypted and sent, and the
        /// decrypted reply is wrapped. The tuple's response is null when decryption yields nothing,
        /// so callers must tolerate a null StatusResponse.
        /// </summary>
        private async Task<(Payment, StatusResponse)> GetStatusBase(ConfirmHyperPayRequest request)
        {
            Payment paymentEntity = await _paymentRepository.GetByCheckoutId(request.CheckoutId);

            CheckStatusRequest cyperRequest = new CheckStatusRequest(paymentEntity.CheckoutId, paymentEntity.ClientId);

            var encrypted = await RequestEncrypit(cyperRequest);

            var statusCypherResult = await GetDecryptStatus(encrypted);
            StatusResponse response = null;
            // A null decrypted status gives a null response rather than an empty one, which is why
            // callers read response?.Id.
            response = statusCypherResult != null ? new StatusResponse(statusCypherResult, true) : null;
            return (paymentEntity, response);
        }

        /// <summary>
        /// The clientId is passed on to UpdatePaymentStatus and is not otherwise used here. Records
        /// already past Pending or PartiallyPaid are never re-updated, so repeated calls are
        /// idempotent for settled payments.
        /// </summary>
        public async Task<ConfirmHyperPayResponse> GetStatus(ConfirmHyperPayRequest request, int clientId, ServiceLanguage serviceLanguage)
        {
            (Payment paymentEntity, StatusResponse response) = await GetStatusBase(request);
            // Only unsettled records are reconciled. A Success or Failed record returns its stored
            // status, paired with the gateway id when one was returned.
            if (paymentEntity.Status == PaymentStatus.Pending || paymentEntity.Status == PaymentStatus.PartiallyPaid)
            {
                return await UpdatePaymentStatus(paymentEntity, clientId, response, serviceLanguage);
            }
            var result = new ConfirmHyperPayResponse()
            {
                Status = paymentEntity.Status,
                AssociatedOrderId = paymentEntity.AssociatedOrderId,
                PaymentId = response?.Id
            };
            return result;
        }

        #endregion GetStatus

        #region GetPaymentDetails

        /// <summary>
        /// Works like GetStatus, except the caller supplies the Payment record and the gateway is
        /// queried through GetPaymentDetailsBase instead of the encrypted status call. The language
        /// defaults to English, which is what the background job relies on.
        /// </summary>
        public async Task<ConfirmHyperPayResponse> GetPaymentDetails(Payment paymentRecord, int clientId, ServiceLanguage serviceLanguage= ServiceLanguage.English)
        {
            PaymentDetailsResponse response = await GetPaymentDetailsBase(paymentRecord);
            if (paymentRecord.Status == PaymentStatus.Pending || paymentRecord.Status == PaymentStatus.PartiallyPaid)
                return await UpdatePaymentStatus(paymentRecord, clientId, response, serviceLanguage);
            var result = new ConfirmHyperPayResponse()
            {
                Status = paymentRecord.Status,
                AssociatedOrderId = paymentRecord.AssociatedOrderId,
                PaymentId = response?.Id
            };
            return result;
        }

        #endregion GetPaymentDetails

        /// <summary>
        /// Background reconciliation of every Pending or PartiallyPaid HyperPay payment. Each
        /// record is handled on its own, so one failure is logged and the loop continues.
        /// </summary>
        public async Task UpdateStatusForAllPending()
        {
            IEnumerable<Payment> pendingPayments = await _paymentRepository.GetManyByPaymentStatus(new List<PaymentStatus>() { PaymentStatus.Pending,PaymentStatus.PartiallyPaid }, PaymentSystemType.Hyperpay);

            // The empty check is repeated after filtering, because the time window can remove
            // every record.
            if (pendingPayments == null || !pendingPayments.Any()) return;
            // check the pending transaction duration
            if (_config.HyperPayConfig.PendingTransactionDurationInMin > 0)
            {
                // Keeps only payments created inside the configured window. For example, with a
                // 30-minute setting, a payment created 45 minutes ago is dropped, while one
                // created 10 minutes ago is checked. A setting of zero or less disables the
                // filter.
                pendingPayments = pendingPayments
                    .Where(p => p.CreatedDate > DateTime.UtcNow.AddMinutes(-_config.HyperPayConfig.PendingTransactionDurationInMin))
                    .ToList();
            }
            if (pendingPayments == null || !pendingPayments.Any()) return;

            _logger.LogTrace("HyperPay | UpdateStatusForAllPending started and the records count is: {recordsCount}", pendingPayments.Count());
            foreach (Payment payment in pendingPayments)
            {
                try
                {
                    _logger.LogTrace($"HyperPay | UpdateStatusForAllPending will be processed for paymentId: {payment.PaymentId} - checkoutId: {payment.CheckoutId} with Status: {payment.Status} with client Id : {payment.ClientId}");
                    // The record's own ClientId is passed, so GetPaymentDetails reconciles it
                    // under its owner.
                    ConfirmHyperPayResponse response = await GetPaymentDetails(payment, payment.ClientId);
                    _logger.LogTrace($"HyperPay | UpdateStatusForAllPending finished successfully for paymentId: {payment.PaymentId} - checkoutId: {payment.CheckoutId} with Status: {response.Status}");
                }
                catch (Exception ex)
                {
                    // Only the message is logged, without the stack trace, and the record stays in
                    // its current status for the next run.
                    _logger.LogError("Error while Update HyperPay Payment Status in Recurring Job: {errorMessage}", ex.Message);
                }
                finally
                {
                    // Runs in finally, so the 500 ms pause between gateway calls also applies
                    // after a failed record.
                    await Task.Delay(500);
                }

            }
            _logger.LogTrace("HyperPay | UpdateStatusForAllPending finished");
        }

        /// <summary>
        /// Handles a status payload that arrives with a separate IV and auth tag. The payload is
        /// hex-encoded, and the base64 IV and tag are converted to hex to match the
        /// CyperRequestData format that GetDecryptStatus expects. The decrypted status is then
        /// applied by merchant transaction id and client id. Nothing is returned.
        /// </summary>
        public async Task DecryptStatus(CheckStatusRequest request, string iv, string authTag, ServiceLanguage serviceLanguage)
        {
            var encrypted = new CyperRequestData
            {
                Data = request.HexEncode(),
                IV = iv.Base64ToHex(),
                AuthTag = authTag.Base64ToHex()
            };
            var decryptStatus = await GetDecryptStatus(encrypted);
            await UpdatePaymentStatus(request.MerchantTransactionId, request.ClientId, decryptStatus, serviceLanguage);
        }

        #region GetAllByClient

        /// <summary>
        /// A null or non-positive client id is treated as a missing client. Every stored payment of
        /// a valid client is mapped to a PaymentDTO.
        /// </summary>
        public async Task<BaseListResponse<PaymentDTO>> GetAllByClient(int? clientId)
        {
            if (clientId == null || clientId.Value <= 0)
            {
                throw new KSAException(KSAExceptionCode.Client.NotFound);
            }
            return new BaseListResponse<PaymentDTO>((await _paymentRepository.GetManyByClientId(clientId.Value)).Select(p => new PaymentDTO(p)).ToList());
        }

        #endregion GetAllByClient

        /// <summary>
        /// RefundPaymentDataCache is consulted before the repository, so cached recurring data
        /// saves a database read. A payment with recurring data goes through RefundForRecurring;
        /// one without it is refunded as a plain payment.
        /// </summary>
        public async Task Refund(Payment payment)
        {
            RecurringPaymentData recurringPaymentData = null;

            if (RefundPaymentDataCache.TryGetValue(payment.Id, out recurringPaymentData) == false)
            {
                recurringPaymentData = await _paymentRepository.GetRecurringPaymentData(payment.Id);
            }

            if (recurringPaymentData != null)
            {
                await this.RefundForRecurring(recurringPaymentData);
            }
            else
            {
                await this.RefundPayment(payment);
            }
        }

        /// <summary>
        /// The Hangfire attribute takes a distributed lock on this job method. A second run waits
        /// up to 60*60*23 = 82800 seconds (23 hours) instead of running alongside the first.
        /// </summary>
        [DisableConcurrentExecution(60 * 60 * 23)]
        public async Task RetryRefund()
        {
            _logger.LogInformation("@RetryRefund: Started retry refund background job..");

            // Records are paged 1000 at a time. pageCount starts at 1 and is only copied into
            // webParams when a page is skipped.
            WebParameters webParams = new WebParameters() { PerPage = 1000 };
            int pageCount = 1;
            // attemptedIds limits each payment to one refund attempt per run, even when a later
            // query returns it again.
            HashSet<int> attemptedIds = new HashSet<int>();
            IEnumerable<Payment> notRefundedPayments = await _paymentRepository.GetManyByPaymentStatus(INITIALIZE_RECURRING_PAYMENT_ORDERID, PaymentStatus.NotRefunded, webParams);
            while (notRefundedPayments != null && notRefundedPayments.Any())
            {
                _logger.LogInformation($"@RetryRefund: Found {notRefundedPayments.Count()} NotRefunded records.");
                foreach (Payment payment in notRefundedPayments)
                {
                    // HashSet.Add returns false for an id that was already seen, so duplicates
                    // across re-queries are skipped.
                    if (!attemptedIds.Add(payment.Id)) continue;
                    _logger.LogInformation($"@RetryRefund: Retry refund payment id: {payment.Id}.");
                    try
                    {
                        await this.Refund(payment);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogTrace(ex, $"Error while retrying to refunding payment with Id: {payment.Id}");
                        // A refund that throws is marked RefundFailed and saved, so it no longer
                        // matches the NotRefunded query on later runs.
                        payment.Status = PaymentStatus.RefundFailed;
                        await _paymentRepository.Update(payment);
                        _logger.LogInformation($"@RetryRefund update payment id:{payment.Id} status to {payment.Status}");
                    }

                    // to avoid request throttling
                    Thread.Sleep(100);
                }

                notRefundedPayments = Enumerable.Empty<Payment>();
                _logger.LogInformation($"@RetryRefund: Getting records to retry refund with page count:{pageCount}.");

                // The same page is queried again first. If processed records no longer match
                // NotRefunded, new ones move onto it. If every returned id was already attempted,
                // the inner loop advances page by page until it finds an unseen record or an empty
                // page, which ends the outer loop.
                notRefundedPayments = await _paymentRepository.GetManyByPaymentStatus(INITIALIZE_RECURRING_PAYMENT_ORDERID, PaymentStatus.NotRefunded, webParams);
                while (notRefundedPayments != null && notRefundedPayments.Any() && notRefundedPayments.All(p => attemptedIds.Contains(p.Id)))
                {
                    pageCount += 1;
                    webParams.Page = pageCount;
                    notRefundedPayments = await _paymentRepository.GetManyByPaymentStatus(INITIALIZE_RECURRING_PAYMENT_ORDERID, PaymentStatus.NotRefunded, webParams);
                }
                _logger.LogInformation($"@RetryRefund: Found notRefundedPayments with count {notRefundedPayments.Count()}.");
            }
        }
        #region Handlers

        /// <summary>
        /// Does nothing unless the result code maps to Failed. On failure it saves the code and
        /// description on the payment, sets NotAPayment for TRANSACTION_NOT_FOUND and Failed
        /// otherwise, and then always throws. The record is therefore already persisted when the
        /// caller sees the exception.
        /// </summary>
        private async Task ValidateResponseCode(HyperPayResult result, Payment paymentEntity)
        {
            string resultCode = result?.Code;
            if (resultCode.GetHyperPayStatus() == PaymentStatus.Failed)
            {
                _logger.LogError("Unsuccessfull HyperPay response. Message: {message}", result?.Description);
                paymentEntity.TransactionStatus = result?.Code;
                paymentEntity.TransactionMessage = result?.Description;
                if (resultCode == HyperpayStatusConst.TRANSACTION_NOT_FOUND)
                {
                    paymentEntity.Status = PaymentStatus.NotAPayment;
                }
                else
                {
                    paymentEntity.Status = PaymentStatus.Failed;
                }
                await _paymentRepository.Update(paymentEntity);
                if (resultCode == HyperpayStatusConst.TRANSACTION_NOT_FOUND)
                {
                    // The Adjust recharge-failure event is sent only for TRANSACTION_NOT_FOUND,
                    // after the status update has been saved.
                    await _adjustService.SubmitEvent(new AdjustEventRechargeParameters(AdjustEvent.RechargeUtcAccountFailure, paymentEntity.PaymentMethod, paymentEntity.ClientId, paymentEntity.Id, RechargeType.Online, RechargeParty.Individual, "", (float)paymentEntity.Amount));
                }
                _logger.LogInformation($"@ValidateResponseCode update payment id:{paymentEntity.Id} status to {paymentEntity.Status}");

                // Codes beginning with 800.100, 800.700, 800.800.1, 800.800.2 or 800.800.3
                // (case-insensitive) are reported as UnprocessableEntity before the specific code
                // checks run.
                if (Regex.Match(resultCode, "^(800\\.[17]00|800\\.800\\.[123])", RegexOptions.IgnoreCase).Success)
                {
                    throw new KSAException(KSAExceptionCode.HyperPay.UnprocessableEntity);
                }

                // Each remaining code maps to its own exception. INVALID_BRAND and BIN_BLACKLISTED
                // both become PaymentMethodNotEnabled, and any other failed code becomes
                // InternalError.
                switch (resultCode)
                {
                    case HyperpayStatusConst.INSUFFICIENT_FUNDS:
                        {
                            throw new KSAException(KSAExceptionCode.HyperPay.InsufficientFunds);
                        }
                    case HyperpayStatusConst.EXCEEDED_MAX_NO_TRANSACTIONS:
                        throw new KSAException(KSAExceptionCode.HyperPay.ExceedTransactions);
                    case HyperpayStatusConst.INVALID_BRAND:
                        throw new KSAException(KSAExceptionCode.HyperPay.PaymentMethodNotEnabled);
                    case HyperpayStatusConst.BIN_BLACKLISTED:
                        throw new KSAException(KSAExceptionCode.HyperPay.PaymentMethodNotEnabled);
                    default:
                        throw new KSAException(KSAExceptionCode.HyperPay.InternalError);
                }
            }
        }

        /// <summary>
        /// Checks that the paid amount matches what the order should cost. Top-ups are compared
        /// exactly against the denomination plus VAT. New and MNP orders are compared, rounded to
        /// two decimals, against the order summary total minus any campaign discount. Other order
        /// types are not checked.
        /// </summary>
        private async Task ValidatePaymentAmountWithOrder(decimal amount, OtoOrder order, int? CommitmentId)
        {
            if (order.Type == OrderType.TopUpPayment)
            {
                // get the plan
                RechargeDenominationDTO topUpPlan = await _rechargeDenominationService.Get(order.SelectedPlanId.Value);
                // get VAT percentage
                var globalSettings = await _globalSettingsService.GetSettings();
                // The VAT percentage comes from global settings, so a change to that setting
                // changes the expected top-up amount.
                decimal totalWithVAT = topUpPlan.Denomination.ApplyVAT(globalSettings[SettingsType.VatPercentage]);

                if (amount != totalWithVAT)
                {
                    throw new KSAException(KSAExceptionCode.HyperPay.PaymentAmountNotCorrect);

                }
            }
            else if (order.Type == OrderType.New || order.Type == OrderType.MNP)
            {
                if (!order.SelectedPlanId.HasValue)
                {
                    throw new KSAException(KSAExceptionCode.Plan.MissingPlanId_Payment);
                }

                // The commitment linked to the selected plan and number tier is the only
                // commitment accepted when the caller sends one.
                var commitmentValidation = await _commitmentRepository.GetClientPlan(order.SelectedPlanId.Value, order.NumberTier);

                //if commitment is sent , check its correct
                if (CommitmentId.HasValue)
                {
                    var selectedCommitment = await _commitmentRepository.Find(CommitmentId.Value);
                    if (selectedCommitment.Id != commitmentValidation.Id)
                    {
                        throw new KSAException(KSAExceptionCode.Commitment.ValueInvalid);
                    }
                }


                PrimaryPlanGridView primaryPlan = await _primaryPlanService.GetPlanDetails(order.SelectedPlanId.Value);
                SecondaryPlan secondaryPlan = null;
                if (order.SecondaryPlanId.HasValue)
                {
                    secondaryPlan = await _secondaryPlanRepository.GetById(order.SecondaryPlanId.Value);
                }

                // The order summary's PriceToPay is the base total before discounts. A missing
                // summary counts as zero.
                OrderSummaryResponse orderSummary = await _utilityHuaweiService.OrderSummary(new CalOneOffFeeRequest()
                {
                    PrimaryOfferingId = primaryPlan?.OfferingId,
                    SecondaryOfferingId = secondaryPlan?.OfferingId,
                    PhoneNumber = order.MSISDN,
                    IsMNP = order.Type == OrderType.MNP,
                    ExtraSimCount = order.ExtraSimCount,
                    SimType = order.SimType,
                    ItemToBeDeliveredName = order.BoughtItemName,
                    CommitmentId = CommitmentId ?? 0
                }, ServiceLanguage.English, order.ClientId);

                // planPrice is the plan share that the discount ratio applies to. It is the
                // primary plan price plus VAT, unless that plan is postpaid and not hybrid. If the
                // primary plan is free and a secondary plan exists, the secondary price is used
                // instead, plus VAT unless it is postpaid.
                decimal planPrice = 0m;
                if (primaryPlan != null && primaryPlan.Price != 0m)
                {
                    planPrice = primaryPlan.Price;
                    if (primaryPlan.PaymentType != PaymentType.Postpaid || primaryPlan.IsHybrid)
                    {
                        planPrice += primaryPlan.Price.getAmountVAT();
                    }
                }

                if (primaryPlan != null && primaryPlan.Price == 0m && secondaryPlan != null)
                {
                    planPrice = secondaryPlan.Price;
                    if (secondaryPlan.PaymentType != PaymentType.Postpaid)
                    {
                        planPrice += secondaryPlan.Price.getAmountVAT();
                    }
                }

                decimal totalAmount = orderSummary?.PriceToPay ?? 0m;
                ReferralCodeLog referralLog = await _referralLogRepository.Get(order.Id, (int)SalesCampaignActivityType.ReferralCode);
                AcquisitionPromoCodeLog acquisitionLog = await _acquisitionPromoCodeLogRepository.Get(order.Id, (int)SalesCampaignActivityType.AcquisitionPromoCode);

                decimal discountAmount = 0m;
                // When both a referral discount and an acquisition discount exist, only one
                // applies. The referral wins if it was added strictly later; otherwise, ties
                // included, the acquisition discount wins.
                if (referralLog != null && referralLog.ReferredDiscountAmount > 0m && acquisitionLog != null && acquisitionLog.DiscountAmount > 0m)
                {
                    if (referralLog.AddedDate > acquisitionLog.AddedDate)
                    {
                        // The discount is rescaled as a ratio of the logged price. For example, a
                        // referral discount of 20 on a referred price of 80 gives 0.25, so a plan
                        // price of 100 yields a discount of 25.
                        decimal referralRatio = referralLog.ReferredDiscountAmount / referralLog.ReferredPrice;
                        discountAmount = planPrice * referralRatio;
                    }
                    else
                    {
                        decimal acquisitionRatio = acquisitionLog.DiscountAmount / acquisitionLog.Price;
                        discountAmount = planPrice * acquisitionRatio;
                    }
                }
                else if (referralLog != null && referralLog.ReferredDiscountAmount > 0m)
                {
                    decimal referralRatio = referralLog.ReferredDiscountAmount / referralLog.ReferredPrice;
                    discountAmount = planPrice * referralRatio;
                }
                else if (acquisitionLog != null && acquisitionLog.DiscountAmount > 0m)
                {
                    decimal acquisitionRatio = acquisitionLog.DiscountAmount / acquisitionLog.Price;
                    discountAmount = planPrice * acquisitionRatio;
                }
                totalAmount -= discountAmount;

                _logger.LogInformation($"CheckoutPayment for Order {order.Id}, referralDiscount {referralLog?.ReferredDiscountAmount ?? 0m}, acquisitionDiscount: {acquisitionLog?.DiscountAmount ?? 0m}, TotalAmount {totalAmount}, Amount {amount}");

                // Both sides are rounded to two decimals so that ratio arithmetic cannot fail an
                // otherwise matching payment. For example, a computed 124.999 and a paid 125.00
                // both become 125.00.
                if (Math.Round(totalAmount, 2) != Math.Round(amount, 2))
                {
                    throw new KSAException(KSAExceptionCode.HyperPay.PaymentAmountNotCorrect);

                }
            }
        }

        /// <summary>
        /// Builds a random alphanumeric reference whose length is drawn from the range between
        /// DEF_MIN_ORDER_ID_LENGTH and DEF_MAX_ORDER_ID_LENGTH. The string is rejected if it comes
        /// back longer than the maximum.
        /// </summary>
        private async Task<string> GenerateMerchantReference()
        {
            int length = await _randomGeneratorService.Range(DEF_MIN_ORDER_ID_LENGTH, DEF_MAX_ORDER_ID_LENGTH);
            // Important: Only [0-9a-zA-Z] allowed in the merchant reference
            string merchantTransactionId = await _randomGeneratorService.RandomString(length, true, true, true);
            if (merchantTransactionId.Length > DEF_MAX_ORDER_ID_LENGTH)
            {
                throw new KSAException(KSAExceptionCode.Payment.MaximumPaymentCharLength);
            }
            return merchantTransactionId;
        }
        /// <summary>
        /// Rejects a missing record, a record owned by another client, and a record that is already
        /// Success. A clientId of zero or less skips the ownership check.
        /// </summary>
        private void ValidatePaymentRecord(Payment paymentRecord, int clientId)
        {
            if (paymentRecord == null)
            {
                throw new KSAException(KSAExceptionCode.Payment.ClientMessageNotFound);
            }

            if (clientId > 0 && paymentRecord.ClientId != clientId)
            {
                throw new KSAException(KSAExceptionCode.Payment.PaymentClientMismatch);
            }
            if (paymentRecord.Status == PaymentStatus.Success)
            {
                throw new KSAException(KSAExceptionCode.Payment.AlreadySuccessPayment);
            }
        }

        /// <summary>
        /// Runs order completion inside a serializable unit of work that comes from a
        /// TransactionSession, which the using declaration disposes when the method exits.
        /// CompleteOrder receives the same uow, so its writes commit together. Any exception rolls
        /// them back and is rethrown to the caller.
        /// </summary>
        private async Task CompleteOrderProcess(Payment payment, ServiceLanguage language=ServiceLanguage.English)
        {
            using TransactionSession transactionSession = new TransactionSession(_services);
            UnitOfWork uow = transactionSession.UnitOfWork;
            uow.Begin(IsolationLevel.Serializable);
            try
            {
                FullOrderDTO fullOrderData = await _orderService.GetFullOrder(payment.AssociatedOrderId);

                _logger.LogTrace("Got order associated to payment: {order}", fullOrderData?.Base?.Id);

                PaymentDetailsDTO paymentDetails = new PaymentDetailsDTO(payment);

                _logger.LogTrace("Payment details: {status}", payment?.Status);

                _logger.LogTrace("Payment {pId} is paid for, completing order {oId}", payment?.Id, fullOrderData?.Base?.Id);

                _logger.LogTrace("Order status for orderID: {oId} before complete order: {oType}", fullOrderData?.Base?.Id, fullOrderData?.Base?.PaymentStatus);

                // The order type is read from fullOrderData.Base, so the order must exist for the
                // payment's AssociatedOrderId.
                await CompleteOrder(new ConfirmPaymentRequest() { PaymentId = payment.Id }, fullOrderData.Base.Type, payment.ClientId, payment, uow, fullOrderData, paymentDetails, language);

                _logger.LogTrace("Order finalized, will commit...");
                // Commit is reached only after CompleteOrder returns without throwing.
                uow.Commit();
            }

            catch (Exception ex)
            {
                _logger.LogError(ex, "Error on payment completion transaction: {ex}");
                uow.Rollback();
                throw;
            }
        }
        #endregion
    }
}

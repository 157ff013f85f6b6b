/*
 * Looks up a stored payment, asks the HyperPay gateway for its state and acts on the answer.
 * CheckCurrentStatus finds the record by checkout id, fetches its status and polls again while the
 * gateway reports pending. HandleHyperPayPayment sends Pending or Refunded records through
 * GetPaymentDetailsBase, which queries by merchant reference, and then through
 * UpdatePaymentStatus; other records get their stored status echoed back. A gateway 404 during the
 * details query marks the record Deleted and submits an Adjust event.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.HyperPayModels;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.Constants;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Services.Contracts;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public partial class HyperPayService : BaseHyperPayService, IHyperPayService
    {
        public async Task<(Payment, StatusResponse)> CheckCurrentStatus(ConfirmHyperPayRequest request)
        {
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.General.InvalidRequest);
            }

            var paymentRecord = await _paymentRepository.GetByCheckoutId(request.CheckoutId);

            if (paymentRecord == null)
            {
                throw new KSAException(KSAExceptionCode.Payment.HyperPayPaymentNotFoundError);
            }


            _logger.LogTrace("Check HyperPay Payment Status was requested for CheckoutId: {clientId}, {CheckoutId}", paymentRecord.ClientId, request.CheckoutId);
            StatusResponse response = null;
            try
            {

                // Built once from the record's EntityType and reused for every poll, so each retry
                // queries the same entity.
                var entityIdParams = ConstructEntityIdParams(paymentRecord.EntityType);

                response = GetRequest<StatusResponse>(ConstructGetStatusUrl(paymentRecord.CheckoutId, entityIdParams));

                await ValidateResponseCode(response?.Result, paymentRecord);

                // in case result is pending retry 3 times
                for (int numberOfRetriesForPendingState = 0; numberOfRetriesForPendingState <= 2; numberOfRetriesForPendingState++)
                {
                    // The loop runs for indices 0 to 2, so there are at most three re-fetches 5
                    // seconds apart, adding up to 15 seconds. A null result or any non-pending
                    // code ends it early. If the status is still pending after the third retry,
                    // that pending response is returned.
                    if (response?.Result != null && HyperpayStatusConst.GetHyperPayStatus(response.Result.Code) == PaymentStatus.Pending)
                    {
                        await Task.Delay(5000); // Wait for 5 seconds more

                        response = GetRequest<StatusResponse>(ConstructGetStatusUrl(paymentRecord.CheckoutId, entityIdParams));
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception e) when (e.GetType() != typeof(KSAException))
            {
                // The filter compares exact types, so a KSAException thrown above, for example by
                // ValidateResponseCode, passes through unchanged. Any other exception is logged
                // and replaced with the HyperPay status error.
                _logger.LogError("Failed to Get Status @Hyperpay. Message: {message}", e);
                throw new KSAException(KSAExceptionCode.HyperPay.HyperpayGetStatusError);
            };
            return (paymentRecord, response);
        }

        private async Task<PaymentDetailsResponse> GetPaymentDetailsBase(Payment paymentRecord)
        {
            PaymentDetailsResponse response = null;
            try
            {
                // The details lookup uses the merchant reference, not the checkout id that
                // CheckCurrentStatus uses.
                var queryParamString = ConstructQueryDetailsParams(paymentRecord.EntityType, paymentRecord.MerchantReference);
                response = GetRequest<PaymentDetailsResponse>(ConstructPaymentDetailsByMerchantRefUrl(queryParamString));
                // Only the first payment's result is validated. An empty or missing Payments list
                // passes a null result.
                await ValidateResponseCode(response?.Payments?.FirstOrDefault()?.Result, paymentRecord);
            }
            catch (Exception e)
            {
                // Only a 404 from the gateway marks the record Deleted and persists it. Every
                // exception is swallowed, so the caller gets the response if it was fetched before
                // the failure, else null.
                if (e is WebException && (((WebException)e).Response as HttpWebResponse)?.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    paymentRecord.Status = PaymentStatus.Deleted;
                    await _paymentRepository.Update(paymentRecord);
                    _logger.LogInformation($"@GetPaymentDetailsBase update payment id:{paymentRecord.Id} status to {paymentRecord.Status}");
                    // The Adjust event takes the record's amount cast to float and an empty string
                    // argument.
                    await _adjustService.SubmitEvent(new AdjustEventRechargeParameters(AdjustEvent.Pay, paymentRecord.PaymentMethod, paymentRecord.ClientId,
                        paymentRecord.Id, RechargeType.Payment, RechargeParty.Client, "", (float)paymentRecord.Amount));

                    _logger.LogError($"Transaction with MerchantRef: {paymentRecord.MerchantReference} was not found, Payment is marked as Deleted.", e);
                }

                // This also runs after the 404 branch, so a not-found transaction is logged twice.
                _logger.LogError($"Failed to Query Payment Details for MerchantRef: {paymentRecord.MerchantReference}. Message: {e.Message}", e);
            }
            return response;
        }

        public async Task<ConfirmHyperPayResponse> HandleHyperPayPayment(Payment paymentRecord, int clientId, ServiceLanguage serviceLanguage)
        {
            if (paymentRecord == null)
            {
                throw new KSAException(KSAExceptionCode.Payment.HyperPayPaymentNotFoundError);
            }


            PaymentDetailsResponse detailsResponse = null;

            // Only Pending or Refunded records are re-queried at the gateway. Any other status is
            // returned as stored without a network call.
            if (paymentRecord.Status == PaymentStatus.Pending || paymentRecord.Status == PaymentStatus.Refunded)
            {
                detailsResponse =
                    await GetPaymentDetailsBase(paymentRecord);

                // detailsResponse may be null if the query failed, and it is wrapped regardless.
                var response = await UpdatePaymentStatus(paymentRecord, clientId,
                     new BaseHyperPayResponse(detailsResponse), serviceLanguage);

                return response;
            }
            var responseFailed = new ConfirmHyperPayResponse();
            responseFailed.Status = paymentRecord.Status;
            responseFailed.AssociatedOrderId = paymentRecord.AssociatedOrderId;
            // detailsResponse is only assigned in the branch above, which returns, so on this path
            // PaymentId is null.
            responseFailed.PaymentId = detailsResponse?.Payments?.FirstOrDefault()?.Id;
            return responseFailed;
        }
    }
}

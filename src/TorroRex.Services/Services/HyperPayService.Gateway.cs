/*
 * Payment-status and recurring-payment plumbing for HyperPay: the UpdatePaymentStatus overloads
 * resolve a payment record, given directly or found by merchant reference, and pass it with
 * HyperPay's answer to GetPaymentStatus. Bodies are JSON-serialized and GCM-encrypted, and a
 * decrypted message is either returned as a notification payload or turned into a status query. A
 * refund of a recurring payment marks it Refunded and drops it from a static per-payment cache.
 */
using Newtonsoft.Json;
using TorroRex.Entities.API.Models.HyperPayModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Common.Exceptions;
using TorroRex.Services.Services.Contracts;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    // Members the other parts of HyperPayService call and none of them writes.
    public partial class HyperPayService : BaseHyperPayService, IHyperPayService
    {
        /// <summary>
        /// Static, so one dictionary is shared by every instance of the service; keyed by payment
        /// id, and RefundForRecurring removes the entry after the refund is posted and saved.
        /// </summary>
        private static readonly ConcurrentDictionary<int, RecurringPaymentData> RefundPaymentDataCache = new();

        public Task<ConfirmHyperPayResponse> UpdatePaymentStatus(Payment paymentRecord, int clientId, BaseHyperPayResponse response, ServiceLanguage serviceLanguage)
        {
            return GetPaymentStatus(paymentRecord, response, serviceLanguage, clientId);
        }

        // A query by merchant reference answers for the query itself; the payment's own result is its first payment.
        public Task<ConfirmHyperPayResponse> UpdatePaymentStatus(Payment paymentRecord, int clientId, PaymentDetailsResponse response, ServiceLanguage serviceLanguage)
        {
            // Converting the details response into a BaseHyperPayResponse lets one
            // GetPaymentStatus path serve both response shapes.
            return GetPaymentStatus(paymentRecord, new BaseHyperPayResponse(response), serviceLanguage, clientId);
        }

        public async Task<ConfirmHyperPayResponse> UpdatePaymentStatus(string merchantTransactionId, int clientId, BaseHyperPayResponse response, ServiceLanguage serviceLanguage)
        {
            // An unknown merchant reference ends here with a payment-not-found error instead of
            // reaching GetPaymentStatus with a null record.
            var paymentRecord = await _paymentRepository.GetByMerchantReference(merchantTransactionId);
            if (paymentRecord == null)
            {
                throw new KSAException(KSAExceptionCode.Payment.HyperPayPaymentNotFoundError);
            }
            return await GetPaymentStatus(paymentRecord, response, serviceLanguage, clientId);
        }

        private Task<CyperRequestData> RequestEncrypit(object body)
        {
            // The ciphertext, IV and authentication tag come back together; GCM needs all three to
            // decrypt, so all three go into the request data.
            var (data, iv, authTag) = _encryptionService.EncryptGCM(JsonConvert.SerializeObject(body));
            return Task.FromResult(new CyperRequestData { Data = data, IV = iv, AuthTag = authTag });
        }

        // Opens an encrypted message: a HyperPay notification carries the payment's status; a status request of ours is asked of HyperPay.
        private async Task<StatusResponse> GetDecryptStatus(CyperRequestData encrypted)
        {
            var decrypted = _encryptionService.DecryptGCM(encrypted.Data, encrypted.IV, encrypted.AuthTag);
            var notification = JsonConvert.DeserializeObject<NotificationContent>(decrypted);
            // A message whose JSON holds a Payload is a notification and is returned as is;
            // anything else is read as a status request.
            if (notification?.Payload != null)
            {
                return notification.Payload;
            }

            var statusRequest = JsonConvert.DeserializeObject<CheckStatusRequest>(decrypted);
            var paymentRecord = await _paymentRepository.GetByCheckoutId(statusRequest.CheckoutId);
            // With no payment for the checkout id, the Web entity's parameters are used.
            var entityType = paymentRecord?.EntityType ?? HyperPayEntityType.Web;
            return GetRequest<StatusResponse>(ConstructGetStatusUrl(statusRequest.CheckoutId, ConstructEntityIdParams(entityType)));
        }

        // An auto-payment is charged on the card registered for it, so it is refunded through the recurring entity.
        private async Task RefundForRecurring(RecurringPaymentData recurringPaymentData)
        {
            var payment = await _paymentRepository.Find(recurringPaymentData.PaymentId);
            // The amount is cut, not rounded, to two decimals and formatted with the invariant
            // culture so the separator is a dot: 12.349 becomes 1234.9, truncates to 1234, then
            // 12.34 and "12.34".
            var amount = (System.Math.Truncate(100 * recurringPaymentData.Amount) / 100).ToString("0.00", CultureInfo.InvariantCulture);
            PostRequest<BaseHyperPayResponse>(ConstructRefundUrl(recurringPaymentData.HyperPayPaymentId),
                $"entityId={_config.HyperPayConfig.RecurringEntityId}&amount={amount}&currency={_config.HyperPayConfig.Currency}&paymentType=RF");
            payment.Status = PaymentStatus.Refunded;
            await _paymentRepository.Update(payment);
            RefundPaymentDataCache.TryRemove(recurringPaymentData.PaymentId, out _);
        }

        // A merchant-initiated payment on the registered card of the payment's auto-payment, under the payment's merchant reference its status is checked by.
        private BaseHyperPayResponse RepeatedRecurringPayment(Payment paymentRecord, string registrationId, decimal dueAmount)
        {
            // Blocks on the repository since this method is synchronous; a missing
            // RecurringPaymentId becomes 0, and when no recurring payment is found one is built in
            // memory from the payment's entity type and the given registration id so the pay
            // parameters can still be made.
            var recurringPayment = _recurringPaymentRepository.Find(paymentRecord.RecurringPaymentId.GetValueOrDefault()).GetAwaiter().GetResult()
                ?? new RecurringPayment { EntityType = paymentRecord.EntityType, RegistrationId = registrationId };
            var response = PostRequest<BaseHyperPayResponse>(ConstructRecurringPaymentUrl(registrationId), ConstructRecurringPayParams(dueAmount, recurringPayment) + "&merchantTransactionId=" + paymentRecord.MerchantReference);
            // The new HyperPay id is set on the record in memory only; this method does not save
            // the record, and a null response leaves PaymentId null.
            paymentRecord.PaymentId = response?.Id;
            return response;
        }
    }
}

/*
 * Records a failed recurring payment. The HyperPay response's id, result code and description are
 * copied onto the payment, which is marked FAILED and saved, and then the associated order and the
 * recurring payment are updated. If SMS sending is enabled and a phone record exists for the
 * client who added the recurring payment, that client is sent a notice in English or Arabic. The
 * method always ends by throwing a KSAException.
 */
using Microsoft.Extensions.Logging;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.HyperPayModels;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using TorroRex.Common.Extensions;
using TorroRex.Common.Enums;
using TorroRex.Common.Exceptions;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    public partial class HyperPayService : BaseHyperPayService, IHyperPayService
    {

        #region New Payment Methods

        public async Task HandleFailedRecurringPayment(Payment paymentEntity, RecurringPayment recurringPayment, BaseHyperPayResponse response)
        {
            // A null response or result leaves these fields null instead of throwing.
            paymentEntity.PaymentId = response?.Id;
            paymentEntity.TransactionStatus = response?.Result?.Code;
            paymentEntity.TransactionMessage = response?.Result?.Description;
            paymentEntity.Status = Entities.Enums.PaymentStatus.FAILED;


            await _paymentRepository.Update(paymentEntity);

            await _orderRepository.UpdateOrderPaymentStatus(paymentEntity.AssociatedOrderId, DeliveryPaymentStatus.Confirmed);

            // Update the recurring payment with the id of the failed payment
            recurringPayment.LastTransactionPaymentId = paymentEntity.Id;

            // Update the recurring payment status with Failed
            recurringPayment.Status = RecurringPaymentStatus.Failed;

            // The payment, the order and the recurring payment are each saved by separate
            // repository calls, in this order.
            await _recurringPaymentRepository.Update(recurringPayment);

            _logger.LogInformation($"@HandleFailedRecurringPayment update payment id:{paymentEntity.Id} status to {paymentEntity.Status}");

            _logger.LogError($"@HandleFailedRecurringPayment: Couldn't make auto-payment, db is updated and SMS is going to be sent to the user.");

            // Both lookups use the recurring payment's AddedBy value as the key.
            Client user = await _clientRepository.Get((int)recurringPayment.AddedBy);
            ClientMsisdn userMsisdn = await _clientMsisdnRepository.Get((int)recurringPayment.AddedBy);

            if (_config.General.SMSSendingEnable && userMsisdn != null)
            {
                string message;
                // Any language other than English gets the Arabic text.
                if (user.Language == ServiceLanguage.English)
                {
                    message = $"The auto-payment for the phone number " + recurringPayment.Msisdn.ToSaudiNationalNumber() + " has failed. Please try again at a later time.";
                }
                else
                {
                    message = $"لقد فشلت عملية الدفع التلقائي للرقم  " + recurringPayment.Msisdn.ToSaudiNationalNumber() + ". الرجاء المحاولة في وقت لاحق.";
                }

                await _smsService.Send(userMsisdn.PhoneNumber.ToSaudiNationalNumber(), message);
            }
            // This is thrown on every path, after all updates and any SMS, so the caller's error
            // handling runs with the database already recording the failure.
            throw new KSAException((KSAExceptionCode.HyperPay)200000103);
        }
        #endregion
    }
}

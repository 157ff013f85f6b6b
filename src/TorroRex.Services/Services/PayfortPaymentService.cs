/*
 * Checks and records the outcome of card payments made through an external payment gateway, and
 * completes the linked order once a payment is paid. UpdatePaymentStatus runs as a Hangfire job.
 * It queries the gateway by merchant reference, verifies the response signature, copies the
 * response onto the Payment and saves it. It then either reschedules itself, completes the order
 * inside a serializable unit of work, or marks the order unpaid.
 * UpdatePaymentWithTransactionFeedback applies a gateway callback to a Payment instead of a query
 * result. Both paths map transaction status strings to Paid, Declined or Unconfirmed through
 * DeterminePaymentStatus.
 */
using Hangfire;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.Base;
using TorroRex.Entities.API.Models.PaymentModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.API.Models.PaymentModels.Responses;
using TorroRex.Entities.API.Models.SmsModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Strategies;
using TorroRex.Services.Strategies.Base.Contracts;
using TorroRex.Services.Strategies.Email;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// Relies on the base class for _appSettings, _services, request construction, posting and
    /// signature hashing; every other collaborator is resolved once in the constructor.
    /// </summary>
    public class PayfortPaymentService : BasePayfortPaymentService, IPaymentService
    {
        #region Private Members

        private const string AUTHENTICATION_FAILED_ERROR = "10030";
        /// <summary>
        /// Response code that UpdatePaymentStatus accepts as a successful status query; any other
        /// code takes the reschedule branch.
        /// </summary>
        private const string DEF_SUCCESS_CHECK_STATUS = "12000";
        /// <summary>
        /// The only transaction status that DeterminePaymentStatus turns into Paid.
        /// </summary>
        private const string DEF_TRANSACTION_SUCCESS_CODE = "14";
        private const string DEF_REFUND_SUCCESS_STATUS = "06";
        /// <summary>
        /// Written into each stored text field when the response, or the value in it, is null, so
        /// those fields are never left null.
        /// </summary>
        private const string DEF_NOT_SET = "NOT SET";
        /// <summary>
        /// Gateway amounts are divided by this before storing; for example a captured amount of
        /// 2550 becomes 25.50.
        /// </summary>
        private const int DEF_PAYFORT_SAR_COEFFICIENT = 100;
        /// <summary>
        /// Transaction statuses mapped to Declined; a status that is neither in this list nor the
        /// success code leaves the payment Unconfirmed, so polling continues.
        /// </summary>
        private readonly System.Collections.Generic.List<String> DEF_FAILURE_STATUSES = new()
        {
            "03",
            "05",
            "07",
            "09",
            "10",
            "13",
            "15",
            "23",
            "27",
            "29",
            "31",
            "43",
            "45",
            "49",
            "53",
            "75",
            "81"
        };

        private const int DEF_MAX_ORDER_ID_LENGTH = 40;

        private const int DEF_MIN_ORDER_ID_LENGTH = 20;
        private readonly IPaymentRepository _paymentRepository;
        private readonly IRandomGeneratorService _randomGeneratorService;

        private readonly IOtoOrderRepository _orderRepository;
        private readonly IOtoOrderService _orderService;
        private readonly IClientRepository _clientRepository;

        private readonly IClientMsisdnRepository _clientMsisdnRepository;

        private readonly IOrderFactory _orderFactory;
        private readonly ILogger<PayfortPaymentService> _logger;

        private readonly IAccountsReceivablesHuaweiService _accountsReceivablesHuaweiService;
        private readonly IEmailSendingStrategy<OrderReminderEmailData> _orderReminderEmailStrategy;
        private readonly IEmailSendingStrategy<OrderCancellationEmailData> _orderCalncellationEmailStrategy;
        private readonly IOrderSmsStrategy _orderSmsStrategy;
        private readonly ICustomerHuaweiService _customerHuaweiService;
        private readonly IPrimaryPlanService _primaryPlanService;
        private readonly IAccountHuaweiService _accountHuaweiService;
        private readonly IAdjustService _adjustService;
        private readonly IClientService _clientService;
        public int[] retryIntervals = Enumerable.Repeat(10, 60).ToArray();
        #endregion Private Members

        #region Constructors

        /// <summary>
        /// Passes the provider to the base class and pulls each dependency through extension
        /// helpers, except the logger, which uses GetRequiredService.
        /// </summary>
        public PayfortPaymentService(IServiceProvider serviceProvider) :
            base(serviceProvider)
        {
            _paymentRepository = serviceProvider.GetPaymentRepository();
            _randomGeneratorService = serviceProvider.GetRandomGeneratorService();
            _clientRepository = serviceProvider.GetClientRepository();
            _orderRepository = serviceProvider.GetOtoOrderRepository();
            _orderFactory = serviceProvider.GetOrderFactory();
            _orderService = serviceProvider.GetOtoOrderService();
            _logger = serviceProvider.GetRequiredService<ILogger<PayfortPaymentService>>();
            _accountsReceivablesHuaweiService = serviceProvider.GetArHuaweiService();
            _clientMsisdnRepository = serviceProvider.GetClientMsisdnRepository();
            _orderReminderEmailStrategy = serviceProvider.GetOrderReminderStrategy();
            _orderCalncellationEmailStrategy = serviceProvider.GetOrderCancellationStrategy();
            _orderSmsStrategy = serviceProvider.GetOrderSmsStrategy();
            _customerHuaweiService = serviceProvider.GetCustomerHuaweiService();
            _primaryPlanService = serviceProvider.GetPrimaryPlanService();
            _accountHuaweiService = serviceProvider.GetAccountHuaweiService();
            _adjustService = serviceProvider.GetAdjustService();
            _clientService = serviceProvider.GetClientService();
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Only an Unconfirmed payment moves to TimedOut; a missing payment or one in any other
        /// status is left untouched, so a paid or declined result is never overwritten.
        /// </summary>
        public async Task MarkPaymentAsDeleted(int paymentId)
        {
            var payment = await _paymentRepository.Find(paymentId);
            if (payment != null && payment.Status == PaymentStatus.Unconfirmed)
            {
                payment.Status = PaymentStatus.TimedOut;
                await _paymentRepository.Update(payment);
            }
        }

        /// <summary>
        /// When the job throws, for example on a missing merchant reference or a signature
        /// mismatch, Hangfire retries it up to 60 times, 10 seconds apart. This is separate from
        /// the rescheduling done by SchedulePaymentStatusUpdate, which only happens when the job
        /// completes normally.
        /// </summary>
        [AutomaticRetry(Attempts = 60, DelaysInSeconds = new int[] { 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10 })]

        [Obsolete(@"Payment status check has been replaced by the usage of payfort direct transaction feedback callback.
            This method is no longer being called, unless UsePaymentWebhook is set to true in appsettings")]
        public async Task UpdatePaymentStatus(Payment payment, ServiceLanguage language)
        {
            if (payment == null) throw new KSAException(KSAExceptionCode.Payment.Not_Found);
            // Prepaid payments and already paid payments return before any gateway call, so a
            // duplicate or late job for a paid payment does nothing.
            if (payment.PaymentSystemType == PaymentSystemType.Prepaid)
                return;
            if (payment.Status == PaymentStatus.Paid) return;

            if (string.IsNullOrWhiteSpace(payment.MerchantReference))
                throw new KSAException(KSAExceptionCode.Payment.MerchantReferrence_Missing);

            // The configuration depends on the payment method: the request is signed with its
            // request phrase and the reply is checked with its response phrase.
            var payfortConfig = new PayfortConfigDTO(_appSettings.PayFortConfig, payment.PaymentMethod);
            var request = CreateBodyBase<ConfirmPaymentPayfortRequest>(payfortConfig, language.GetDescription());
            request.MerchantReference = payment.MerchantReference;
            request.QueryCommand = DEF_CHECK_STATUS_COMMAND;
            // The signature is computed last, after MerchantReference and QueryCommand are set, so
            // the hash covers the finished request.
            request.HashedSignature =
                GetHashedString(GetSignatureForHashing(request, payfortConfig.ShaRequestPhrase));
            var response =
                await Post<ConfirmPaymentPayfortRequest, ConfirmPaymentPayfortResponse>(request, "");
            _logger.LogTrace("Payfort response for check status: {resp}, Reference: {ref}", response?.ResponseCode, response?.MerchantReference);
            _logger.LogTrace("TransStatus: {trss}, TransMessage: {trsm}", response?.TransactionStatus, response?.TransactionMessage);
            // On a failed validation, the response fields are still stored for diagnosis, but
            // Status and Amount are left alone (signatureMismatch is true). The exception is then
            // rethrown so the Hangfire retry applies.
            try
            {
                ValidatePayfortResponse(response, payfortConfig.ShaResponsePhrase);
            }
            catch (Exception)
            {
                _logger.LogTrace("Signature mismatch: {resp}, Reference: {refr}", response?.ResponseCode, response?.MerchantReference);
                payment = UpdatePaymentWithPayfortResponse(payment, response, true);
                await _paymentRepository.Update(payment);
                throw;
            }


            //Reschedule only if: 1. Still in progress, or 2. Unexpected error from Payfort

            if (response == null || !string.Equals(response.ResponseCode, DEF_SUCCESS_CHECK_STATUS))
            {
                _logger.LogTrace("Response is unsuccessfull: {status}, {message}", response?.ResponseCode, response?.ResponseMessage);
                // Validation has already rejected a null response, so the status is recomputed
                // from the transaction status here too. The job is then rescheduled whatever that
                // status is, within the four-hour window.
                payment = UpdatePaymentWithPayfortResponse(payment, response, false);
                _logger.LogTrace("Updating payment: {payment}, Associated: {orderId}", payment?.Id, payment?.AssociatedOrderId);
                await _paymentRepository.Update(payment);

                _logger.LogTrace("Rescheduling on unsuccessfull response");
                await SchedulePaymentStatusUpdate(payment, language, _appSettings.PayFortConfig.CheckStatusDelay);
            }
            else
            {
                // The payment is saved before acting on its status, so the stored status matches
                // what FinishUpdatingProcessBasedOnPaymentStatus reads.
                payment = UpdatePaymentWithPayfortResponse(payment, response, false);
                _logger.LogTrace("Payment status: {status}, TrsStatus: {trs}", payment.Status, response.TransactionStatus);
                await _paymentRepository.Update(payment);
                await FinishUpdatingProcessBasedOnPaymentStatus(payment, language);
            }
        }


        /// <summary>
        /// Opens its own transaction session and unit of work, loads the full order for the
        /// payment, and hands both to CompleteOrder. It commits only if completion returns; any
        /// exception rolls everything back and is rethrown to the job.
        /// </summary>
        private async Task CompleteOrderProcess(Payment payment, ServiceLanguage language)
        {
            using var transactionSession = new TransactionSession(_services);
            var uow = transactionSession.UnitOfWork;
            // Serializable isolation makes concurrent transactions touching the same order rows
            // run as if one after another, while the order is completed.
            uow.Begin(isolationLevel: IsolationLevel.Serializable);
            try
            {
                var order = await _orderService.GetFullOrder(payment.AssociatedOrderId);
                _logger.LogTrace("Got order associated to payment: {order}", order?.Base?.Id);
                var paymentDetails = new PaymentDetailsDTO(payment);
                _logger.LogTrace("Payment details: {status}", payment?.Status);
                _logger.LogTrace("Payment {pId} is paid for, completing order {oId}", payment?.Id, order?.Base?.Id);
                // The confirm request carries only the payment id; the order type read from the
                // loaded order picks the creator in CompleteOrder.
                await CompleteOrder(new ConfirmPaymentRequest() { PaymentId = payment.Id }, order.Base.Type, payment.ClientId, payment, uow, order, paymentDetails, language);
                _logger.LogTrace("Order finalized, will commit...");
                uow.Commit();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error on payment completion transaction: {ex}");
                uow.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Mutates and returns the same Payment instance without saving it; callers persist it. A
        /// null response stores NOT SET in all four text fields. When signatureMismatch is false
        /// the response must be non-null, because its TransactionStatus is read;
        /// UpdatePaymentStatus only does this after validation has succeeded.
        /// </summary>
        public Payment UpdatePaymentWithPayfortResponse(Payment payment,
            ConfirmPaymentPayfortResponse response, bool signatureMismatch = false)
        {
            payment.RequestStatus = response?.ResponseCode ?? DEF_NOT_SET;
            if (payment.RequestStatus.Length > 255)
            {
                // The range keeps the first 255 characters, so a 300-character code is cut to 255
                // to fit the field's limit; messages are allowed up to 2048.
                payment.RequestStatus = payment.RequestStatus[0..255];
            }
            payment.RequestMessage = response?.ResponseMessage ?? DEF_NOT_SET;
            if (payment.RequestMessage.Length > 2048)
            {
                payment.RequestMessage = payment.RequestMessage[0..2048];
            }
            payment.TransactionStatus = response?.TransactionStatus ?? DEF_NOT_SET;
            if (payment.TransactionStatus.Length > 255)
            {
                payment.TransactionStatus = payment.TransactionStatus[0..255];
            }
            payment.TransactionMessage = response?.TransactionMessage ?? DEF_NOT_SET;
            if (payment.TransactionMessage.Length > 255)
            {
                payment.TransactionMessage = payment.TransactionMessage[0..255];
            }
            //If signature mismatch, do not set the status to Paid.
            if (!signatureMismatch)
            {
                payment.Status = DeterminePaymentStatus(response.TransactionStatus);
                // Amount is replaced only when the gateway reports a captured amount. The cast to
                // decimal comes before the division, so 2550 gives 25.50 rather than a truncated
                // whole number.
                if (response.CapturedAmount != null) payment.Amount = (decimal)response.CapturedAmount.Value / DEF_PAYFORT_SAR_COEFFICIENT;
            }
            return payment;
        }

        /// <summary>
        /// Applies a callback body rather than a query response: it sets the transaction status, a
        /// UTC modification time, the mapped status and the amount, and leaves saving to the
        /// caller. A null status stores NOT SET and maps to Unconfirmed.
        /// </summary>
        public Payment UpdatePaymentWithTransactionFeedback(Payment payment,
           DirectTransactionFeedbackRequest request)
        {
            payment.TransactionStatus = request.status ?? DEF_NOT_SET;
            if (payment.TransactionStatus.Length > 255)
            {
                payment.TransactionStatus = payment.TransactionStatus[0..255];
            }
            payment.ModifiedDate = DateTime.UtcNow;
            payment.Status = DeterminePaymentStatus(request.status);
            // decimal.Parse throws on a null or non-numeric amount, so Amount is only set when the
            // callback carries a parsable number; for example "10000" becomes 100.
            payment.Amount = decimal.Parse(request.amount) / DEF_PAYFORT_SAR_COEFFICIENT;

            return payment;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Schedules another UpdatePaymentStatus run after the delay only while the payment is
        /// under four hours old. For example, one created 3h50m ago is rescheduled; one created
        /// 4h01m ago gets no new job and keeps its last stored status. The returned Hangfire job id
        /// is saved on the payment.
        /// </summary>
        private async Task SchedulePaymentStatusUpdate(Payment payment, ServiceLanguage language, TimeSpan delay)
        {

            if (DateTime.Now.Subtract(payment.CreatedDate) < TimeSpan.Parse("04:00:00"))
            {
                var jobId =
                        BackgroundJob.Schedule(() => UpdatePaymentStatus(payment, language), delay);
                payment.JobId = jobId;
                await _paymentRepository.Update(payment);
            }
        }

        /// <summary>
        /// The success code gives Paid, a listed failure code gives Declined, and anything else,
        /// including null, gives Unconfirmed, because List.Contains(null) is false for this list.
        /// </summary>
        private PaymentStatus DeterminePaymentStatus(string transactionStatus)
        {
            if (transactionStatus == DEF_TRANSACTION_SUCCESS_CODE) return PaymentStatus.Paid;
            if (DEF_FAILURE_STATUSES.Contains(transactionStatus)) return PaymentStatus.Declined;
            return PaymentStatus.Unconfirmed;
        }


        /// <summary>
        /// Picks the order creator from the order type and delegates completion to it, passing
        /// along the caller's unit of work so its writes join the same transaction. Several enum
        /// values share one creator. An unknown type throws Invalid_Order_Type, which inside
        /// CompleteOrderProcess rolls back the transaction.
        /// </summary>
        private async Task CompleteOrder(ConfirmPaymentRequest request, OrderType orderType, int clientId, Payment paymentRecord,
            UnitOfWork uow, FullOrderDTO order, PaymentDetailsDTO paymentDetails, ServiceLanguage language)
        {
            switch (orderType)
            {
                case OrderType.RECHARGE:
                case OrderType.ERecharge:
                    await _orderFactory.GetOrderCreator<CreateERechargeOrderModel, ERechargeOrderView>()
                        .CompleteOrder(request, clientId, paymentRecord, uow, order, paymentDetails, language);
                    break;
                case OrderType.Recharge:
                    await _orderFactory.GetOrderCreator<RechargeOrderModel, ERechargeOrderView>()
                        .CompleteOrder(request, clientId, paymentRecord, uow, order, paymentDetails, language);
                    break;
                case OrderType.NewLine:
                case OrderType.MNP:
                case OrderType.Delivery:
                    await _orderFactory.GetOrderCreator<CreateDeliveryOrderModel, SimOrderView>()
                        .CompleteOrder(request, clientId, paymentRecord, uow, order, paymentDetails, language);
                    break;

                case OrderType.JUNIOR:
                case OrderType.BlueJunior:
                    await _orderFactory.GetOrderCreator<CreateBlueJuniorOrderModel, SimOrderView>()
                        .CompleteOrder(request, clientId, paymentRecord, uow, order, paymentDetails, language);
                    break;
                case OrderType.ExtraSim:
                    await _orderFactory.GetOrderCreator<CreateExtraSimOrderModel, SimOrderView>()
                        .CompleteOrder(request, clientId, paymentRecord, uow, order, paymentDetails, language);
                    break;
                case OrderType.SimReplacement:
                case OrderType.SimReplacment:
                    // For SIM replacement, the client id is revalidated against the order's
                    // MSISDN, and the id returned by ValidateClient is the one passed to
                    // completion.
                    clientId = await _clientService.ValidateClient(clientId, order.Base.MSISDN);
                    await _orderFactory.GetOrderCreator<CreateSimReplacmentModel, SimOrderView>()
                        .CompleteOrder(request, clientId, paymentRecord, uow, order, paymentDetails, language);
                    break;
                case OrderType.Shop:
                    await _orderFactory.GetOrderCreator<CreateShopOrderModel, ShopOrderView>()
                        .CompleteOrder(request, clientId, paymentRecord, uow, order, paymentDetails, language);
                    break;

                case OrderType.PortIn:
                    await _orderFactory.GetOrderCreator<CreatePortInOrderModel, SimOrderView>()
                        .CompleteOrder(request, clientId, paymentRecord, uow, order, paymentDetails, language);
                    break;

                case OrderType.InvoiceOrder:
                case OrderType.InvoicePayment:
                    await _orderFactory.GetOrderCreator<CreateInvoiceOrderModel, InvoiceOrderView>()
                        .CompleteOrder(request, clientId, paymentRecord, uow, order, paymentDetails, language);
                    break;
                default:
                    throw new KSAException(KSAExceptionCode.Order.Invalid_Order_Type);
            }
        }

        /// <summary>
        /// A null response fails with a service error. Otherwise, the signature is recomputed from
        /// the response fields with the response phrase and compared by exact string equality with
        /// the signature the gateway sent.
        /// </summary>
        private void ValidatePayfortResponse<T>(T response, string shaResponsePhrase) where T : PayFortQueryBase
        {
            if (response == null) throw new KSAException(KSAExceptionCode.General.Servicer_Error);
            var caculatedSignature =
                GetHashedString(GetPayfortSignature(response, shaResponsePhrase));
            if (caculatedSignature != response.HashedSignature)
            {
                throw new KSAException(KSAExceptionCode.Payment.Signature_Mismatch);
            }
        }

        /// <summary>
        /// Runs as a delayed job after a payment is paid. It sends nothing if the client is already
        /// Active, the order is not found, or the order is neither Delivery nor PortIn. Otherwise
        /// it sends both an email and an SMS, each quoting the configured refund delay.
        /// </summary>
        public async Task SendSimActivationReminder(Payment payment, ServiceLanguage language)
        {
            var client = await _clientRepository.Find(payment.ClientId);
            var order = await _orderRepository.GetByOtoOrderId(payment.AssociatedOrderId);
            if (client.Status == ClientStatus.Active || order == null || (order.Type != OrderType.Delivery && order.Type != OrderType.PortIn))
                return;
            await _orderReminderEmailStrategy.Send(language, new OrderReminderEmailData(client, order.MSISDN,
                            _appSettings.General.RefundMoneyAfterReminderDelay));
            await _orderSmsStrategy.SendOrderReminder(new SendSmsOrderReminderRequest(client.PhoneNumber, order.MSISDN,
                            client.FirstName, _appSettings.General.RefundMoneyAfterReminderDelay), language);
        }

        /// <summary>
        /// Unconfirmed payments are polled again, Paid payments trigger order completion, and
        /// Declined payments mark the order's payment status Unpaid; any other status takes no
        /// action.
        /// </summary>
        private async Task FinishUpdatingProcessBasedOnPaymentStatus(Payment payment, ServiceLanguage language)
        {
            switch (payment.Status)
            {
                case PaymentStatus.Unconfirmed:
                    _logger.LogTrace("Rescheduling on successfull response");
                    await SchedulePaymentStatusUpdate(payment, language, _appSettings.PayFortConfig.CheckStatusDelay);
                    break;
                case PaymentStatus.Paid:
                    // The reminder job is queued before the order is completed, so it stays
                    // scheduled even if CompleteOrderProcess throws and rolls back.
                    BackgroundJob.Schedule(() => SendSimActivationReminder(payment, language)
                        , _appSettings.General.ActivationSimReminderDelay);
                    await CompleteOrderProcess(payment, language);
                    break;
                case PaymentStatus.Declined:
                    await _orderRepository.UpdateOrderPaymentStatus(payment.AssociatedOrderId, DeliveryPaymentStatus.Unpaid);
                    break;
            }
        }

        #endregion Private Methods
    }
}

/*
 * Manages HyperPay-backed automatic bill payments for MSISDNs: it registers a recurring payment
 * with a one-unit checkout, runs a scheduled job that charges due amounts or places recurring
 * orders, and lets clients list, enable, disable or soft-delete their records.
 * InitializeRecurringPayment validates the request, stores a pending Payment and a
 * RecurringPayment whose MonthlyDate comes from GetMonthlyDateOfNextPayment, then opens a
 * checkout. MakeRecurringPayment walks active records, charges outstanding balances through
 * RetryFailedRecurringPayment and HandleFailedRecurringPayment, and otherwise builds an order and
 * hands it to CompleteOrder. The RecurringPayment Status, MonthlyDate and ExpectedMonthlyDate
 * fields carry state between job runs, including a second attempt scheduled 24 hours later.
 */
using Hangfire;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.HyperPayModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.API.Models.PaymentModels.Responses;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Services.Contracts.Semati;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Common.Helpers;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models.XMLResponses.AccountServices;

namespace TorroRex.Services.Services
{
    public partial class HyperPayService : BaseHyperPayService, IHyperPayService
    {
        /// <summary>
        /// Sends a confirmed payment to the order creator that matches the order type; each creator
        /// is chosen by its model and view type pair, and several enum values share one creator.
        /// The recurring job calls this with a null unit of work and null payment details.
        /// </summary>
        private async Task CompleteOrder(ConfirmPaymentRequest request,
            OrderType orderType, int clientId, Payment paymentRecord, UnitOfWork uow,
            FullOrderDTO order, PaymentDetailsDTO paymentDetails, ServiceLanguage language)
        {
            switch (orderType)
            {
                // Both recharge spellings complete through the e-recharge creator model.
                case OrderType.RECHARGE:
                case OrderType.NeotelERecharge:
                    await _orderFactory.GetOrderCreator<CreateERechargeOrderModel, ERechargeOrderView>().CompleteOrder(request, clientId, paymentRecord, uow, order, paymentDetails, language);
                    break;
                case OrderType.Recharge:
                case OrderType.ERecharge:
                    await _orderFactory.GetOrderCreator<RechargeOrderModel, ERechargeOrderView>().CompleteOrder(request, clientId, paymentRecord, uow, order, paymentDetails, language);
                    break;
                case OrderType.NewLine:
                case OrderType.MNP:
                case OrderType.Delivery:
                    await _orderFactory.GetOrderCreator<CreateDeliveryOrderModel, SimOrderView>().CompleteOrder(request, clientId, paymentRecord, uow, order, paymentDetails, language);
                    break;
                case OrderType.ExtraSim:
                    await _orderFactory.GetOrderCreator<CreateExtraSimOrderModel, SimOrderView>().CompleteOrder(request, clientId, paymentRecord, uow, order, paymentDetails, language);
                    break;
                case OrderType.JUNIOR:
                case OrderType.BlueJunior:
                    await _orderFactory.GetOrderCreator<CreateBlueJuniorOrderModel, SimOrderView>().CompleteOrder(request, clientId, paymentRecord, uow, order, paymentDetails, language);
                    break;
                case OrderType.SimReplacement:
                case OrderType.SimReplacment:
                    // A SIM replacement first resolves clientId against the order's MSISDN, and
                    // the creator receives that value rather than the caller's.
                    clientId = await _clientService.ValidateClient(clientId, order.Base.MSISDN);
                    await _orderFactory.GetOrderCreator<CreateSimReplacmentModel, SimOrderView>().CompleteOrder(request, clientId, paymentRecord, uow, order, paymentDetails, language);
                    break;
                case OrderType.Shop:
                    await _orderFactory.GetOrderCreator<CreateShopOrderModel, ShopOrderView>().CompleteOrder(request, clientId, paymentRecord, uow, order, paymentDetails, language);
                    break;
                case OrderType.PortIn:
                    await _orderFactory.GetOrderCreator<CreatePortInOrderModel, SimOrderView>().CompleteOrder(request, clientId, paymentRecord, uow, order, paymentDetails, language);
                    break;
                case OrderType.InvoiceOrder:
                case OrderType.InvoicePayment:
                    await _orderFactory.GetOrderCreator<CreateInvoiceOrderModel, InvoiceOrderView>().CompleteOrder(request, clientId, paymentRecord, uow, order, paymentDetails, language);
                    break;
                default:
                    // Any order type without a creator here ends the completion with
                    // InvalidOrderType.
                    throw new KSAException(KSAExceptionCode.Order.InvalidOrderType);
            }
        }

        /// <summary>
        /// Removes VAT from a gross amount by treating the configured Vat as a percentage: amount /
        /// (1 + Vat / 100), so with Vat at 15, a gross of 115 gives 100.
        /// </summary>
        private decimal GetAmountWithoutVat(decimal amount) => (amount / (1 + (_config.General.Vat / 100)));

        /// <summary>
        /// Registers a recurring payment and starts its HyperPay checkout for an amount of 1. The
        /// caller is stored as the creator, and the payer becomes the client who owns the MSISDN.
        /// </summary>
        public async Task<InitialPaymentResponse> InitializeRecurringPayment(
            RecurringPaymentRequest request, int clientId)
        {
            // When auto payment is switched off in configuration, nothing is stored.
            if (_config.DisabledServices.IsAutoPaymentDisabled)
            {
                throw new KSAException(KSAExceptionCode.General.AutoPaymentDisabled);
            }

            _logger.LogTrace("Initialize Recurring Payment FE request: {data}", Newtonsoft.Json.JsonConvert.SerializeObject(request));

            var creatorId = clientId;

            // Validation runs before any lookup or insert, so a rejected request leaves no Payment
            // or RecurringPayment behind.
            await ValidateAddRecurringPaymentRequest(request, creatorId);

            // The MSISDN is looked up without its country code, matching how the other lookups in
            // this class store numbers.
            var clientMsisdn = await _clientMsisdnRepository.GetByBrireroNumber(request.Msisdn.RemoveCountryCode());

            if (clientMsisdn is null)
            {
                throw new KSAException(KSAExceptionCode.ClientMSISDN.ClientMSISDNNotFound);
            }

            // When another client owns the MSISDN, that client becomes the payer (ClientId on the
            // recurring record) while creatorId stays the registering user.
            if (clientMsisdn.ClientId != creatorId)
            {
                clientId = clientMsisdn.ClientId;
            }

            var creator = await _clientRepository.Find(creatorId);

            var creatorAddr = await _clientAddressRepository.GetLatestAddress(creatorId);

            var merchantId = await GenerateMerchantReference();

            // The registration payment is a pending one-unit charge tied to
            // INITIALIZE_RECURRING_PAYMENT_ORDERID instead of a real order, and it is billed to
            // the creator.
            var paymentEntity = await _paymentRepository.Add(new Payment
            {
                ClientId = creatorId,
                Email = !string.IsNullOrWhiteSpace(creator.CommunicationEmail) ? creator.CommunicationEmail : creator.Email,
                CreatedDate = DateTime.UtcNow,
                Status = PaymentStatus.Pending,
                MerchantReference = merchantId,
                Amount = 1,
                PaymentMethod = request.PaymentMethod,
                PaymentSystemType = PaymentSystemType.HyperPay,
                EntityType = request.EntityType,
                AssociatedOrderId = INITIALIZE_RECURRING_PAYMENT_ORDERID
            });

            // The delayed status check is scheduled as soon as the Payment exists, before the
            // checkout call, so the record is polled even if later steps throw.
            BackgroundJob.Schedule(() => RetryCheckStatus(paymentEntity.Id), _config.PaymentsBackgroundConfig.RetryCheckStatusInterval);

            // DateTime.MinValue is the sentinel GetMonthlyDateOfNextPayment returns when the first
            // cycle date falls after the end date.
            var monthlyDate = await GetMonthlyDateOfNextPayment(request.StartDate, request.EndDate, request.Msisdn);
            if (monthlyDate == DateTime.MinValue)
            {
                throw new KSAException(KSAExceptionCode.Payment.MonthlyDateNull);
            }

            _logger.LogInformation($"@InitializeRecurringPayment sat monthlyDate successfully for creator: {creatorId}");
            
            // AddRecurringPayment also sets the account type from the MSISDN before inserting.
            var recurringPayment = await AddRecurringPayment(new RecurringPayment(request, clientId, creatorId, monthlyDate));
            
            BaseHyperPayResponse response;
            try
            {
                // The checkout reuses the merchant reference of the pending Payment, so the later
                // status check can match the HyperPay transaction to that record.
                response = this.PostRequest<BaseHyperPayResponse>(ConstructCheckoutUrl(), ConstructCheckoutParams(new CheckOutRequest(request.EntityType, 1, creator, merchantId, creatorAddr, recurringPayment.AddedDate), true));
                // ValidateResponseCode receives the Payment so it can act on a rejected result; a
                // null response passes a null Result here.
                await ValidateResponseCode(response?.Result, paymentEntity);
                paymentEntity.CheckoutId = response.Id;
                await _paymentRepository.Update(paymentEntity);
            }
            catch (Exception exc) when (exc.GetType() != typeof(KSAException))
            {
                _logger.LogError("Failed to checkout payment @Hyperpay. Message: {message}", exc);
                throw new KSAException(KSAExceptionCode.HyperPay.HyperPayFailedCheckout);
            }

            // The communication email is preferred and the account email is the fallback, the same
            // choice made for the stored Payment.
            var email = !string.IsNullOrWhiteSpace(creator.CommunicationEmail) ? creator.CommunicationEmail : creator.Email;

            return new InitialPaymentResponse(paymentEntity.Id, paymentEntity.MerchantReference, email, response?.Id, recurringPayment.Id);
        }

        /// <summary>
        /// Hangfire holds a distributed lock for this job with a 82800-second (23-hour) timeout, so
        /// a second run waits instead of overlapping the first.
        /// </summary>
        [DisableConcurrentExecution(82800)]
        public async Task MakeRecurringPayment()
        {
            _logger.LogInformation("#job : @MakeRecurringPayment");

            var recurringPayments = await _recurringPaymentRepository.GetAllActiveOfPreviousYears(DateTimeHelper.SaudiNow);

            if (recurringPayments is null || !recurringPayments.Any())
            {
                _logger.LogInformation($"@MakeRecurringPayment: Found no upcoming installments or previous failed installments at: {DateTimeHelper.SaudiNow}");
                return;
            }

            foreach(var recurringPayment in recurringPayments)
            {
                _logger.LogInformation($"@MakeRecurringPayment: Started a log for client :{recurringPayment.ClientId} with status: {recurringPayment.Status}");

                try
                {
                    // A pending second attempt is looked up by ExpectedMonthlyDate, which keeps
                    // the month of the first attempt; otherwise MonthlyDate is used. If both are
                    // null, .Value throws and the catch below logs the record.
                    var prevPayment = await _paymentRepository.GetPaymentForMonthlyRecurring((recurringPayment.ExpectedMonthlyDate ?? recurringPayment.MonthlyDate.Value).Month, (recurringPayment.ExpectedMonthlyDate ?? recurringPayment.MonthlyDate.Value).Year, recurringPayment.Msisdn);
                    // A Failed status together with ExpectedMonthlyDate means the first attempt
                    // already ran and this run is the rescheduled retry.
                    var isAfterSecondAttempt = recurringPayment.Status == RecurringPaymentStatus.Failed && recurringPayment.ExpectedMonthlyDate.HasValue;
                    if (isAfterSecondAttempt)
                    {
                        _logger.LogInformation($"@MakeRecurringPayment: It is after the second attempt for client :{recurringPayment.ClientId}");

                        // ExpectedMonthlyDate is cleared and saved before any check that may
                        // throw, so the retry happens only once for that month.
                        recurringPayment.ExpectedMonthlyDate = null;
                        await _recurringPaymentRepository.Update(recurringPayment);

                        // On the retry, any payment already recorded for that month ends
                        // processing of this record, with a separate code for completed and for
                        // not-completed payments; the outer catch logs it.
                        if (prevPayment != null)
                        {
                            if (prevPayment.Status == PaymentStatus.Completed)
                            {
                                throw new KSAException(KSAExceptionCode.Payment.RecurringPaymentRecordFoundCompleted);
                            }
                            else
                            {
                                throw new KSAException(KSAExceptionCode.Payment.RecurringPaymentRecordFound);
                            }
                        }

                        _logger.LogError("AUTO PAYMENTS: Looks like a payment was completed on SADAD directly and it wasn't recorded properly! we need to check the invoice payment receipts and create a record for the payment");
                    }

                    // A record with no payment for its month waits until MonthlyDate has passed in
                    // SaudiNow; a missing MonthlyDate is skipped as well.
                    if (prevPayment is null)
                    {
                        if (!recurringPayment.MonthlyDate.HasValue || recurringPayment.MonthlyDate.Value > DateTimeHelper.SaudiNow)
                        {
                            _logger.LogInformation($"Error on recurring payment: {recurringPayment.Id} monthly date: {recurringPayment.MonthlyDate} still in the future now: {DateTimeHelper.SaudiNow}");
                            continue;
                        }
                    }

                    decimal billAmount;
                    decimal dueAmount;
                    try
                    {
                        (_, billAmount, dueAmount) = await _accountsReceivablesHuaweiService.QueryTotalNetAmount(recurringPayment.Msisdn);
                    }
                    catch (Exception exception)
                    {
                        // On the retry, a KSAException or a message containing the given text is
                        // reported as no outstanding invoice. Any other failure is rethrown
                        // unchanged to the per-record catch.
                        if (isAfterSecondAttempt && (exception is KSAException || exception.Message.Contains("请检查", StringComparison.InvariantCultureIgnoreCase)))
                        {
                            throw new KSAException(KSAExceptionCode.Payment.RecurringPaymentNoOutstandingInvoice);
                        }

                        throw;
                    }

                    _logger.LogInformation($"@MakeRecurringPayment: Bill amount check successful. dueAmount: {dueAmount}");

                    // A positive due amount takes the direct-charge path, and the rest of the loop
                    // body is skipped for this record.
                    if (dueAmount > 0)
                    {
                        _logger.LogInformation($"@MakeRecurringPayment: Hello !, old invoice");
                        // The charge is billed to the payer for the exact due amount. The parent
                        // is the month's previous payment, or failing that the payment found for
                        // the current SaudiNow month; it stays null when neither exists.
                        var paymentRecord = await _paymentRepository.Add(new Payment
                        {
                            ClientId = recurringPayment.ClientId,
                            Email = recurringPayment.Email,
                            CreatedDate = DateTime.UtcNow,
                            Status = PaymentStatus.Pending,
                            MerchantReference = await GenerateMerchantReference(),
                            Amount = dueAmount,
                            PaymentMethod = recurringPayment.InstrumentPaymentMethod,
                            PaymentSystemType = PaymentSystemType.HyperPay,
                            EntityType = recurringPayment.EntityType,
                            Msisdn = recurringPayment.Msisdn,
                            ParentPaymentId = (prevPayment ?? await _paymentRepository.GetPaymentForMonthlyRecurring(DateTimeHelper.SaudiNow.Month, DateTimeHelper.SaudiNow.Year, recurringPayment.Msisdn))?.Id,
                            PaymentFlowStatus = (int)PaymentFlowStatus.Initiated,
                            RecurringPaymentId = recurringPayment.Id
                        });

                        _logger.LogInformation($"@MakeRecurringPayment: paymentRecord for ID:{paymentRecord.Id} is ready to be fired!");

                        BaseHyperPayResponse response;
                        RecurringPaymentStatus newStatus;

                        // RetryFailedRecurringPayment sets recurringPayment.Status in memory but
                        // does not save the record; newStatus keeps that value so it can be
                        // written back after HandleFailedRecurringPayment.
                        response = await RetryFailedRecurringPayment(recurringPayment, paymentRecord, dueAmount);
                        newStatus = recurringPayment.Status;

                        _logger.LogInformation($"@MakeRecurringPayment: HyperPay responded for ID: {paymentRecord.Id}, new status: {newStatus}");

                        // A non-success result makes this throw RecurringPaymentGotCancelled, so
                        // the save below is skipped and the outer catch logs the record.
                        await HandleFailedRecurringPayment(paymentRecord, response, recurringPayment);

                        recurringPayment.Status = newStatus;

                        await _recurringPaymentRepository.Update(recurringPayment);

                        continue;
                    }

                    // A first-time charge with no earlier payment needs an email on the recurring
                    // record, because the new Payment takes its email from there.
                    if (prevPayment is null)
                    {
                        if (string.IsNullOrWhiteSpace(recurringPayment.Email))
                        {
                            throw new KSAException(KSAExceptionCode.Client.CustomerEmailEmpty);
                        }
                    }

                    var creator = await _clientRepository.FindWhere(x => x.Id == recurringPayment.CreatorId);
                    var creatorAddress = await _clientAddressRepository.GetLatestAddress(recurringPayment.CreatorId);

                    // The amount comes from the previous payment when one exists, otherwise from
                    // the recurring record. The email follows the same fallback.
                    var vatPaymentRecord = await _paymentRepository.Add(new Payment
                    {
                        ClientId = recurringPayment.ClientId,
                        Email = prevPayment?.Email ?? recurringPayment.Email,
                        CreatedDate = DateTime.UtcNow,
                        Status = PaymentStatus.Pending,
                        MerchantReference = await GenerateMerchantReference(),
                        Amount = prevPayment?.Amount ?? recurringPayment.Amount,
                        PaymentMethod = recurringPayment.InstrumentPaymentMethod,
                        PaymentSystemType = PaymentSystemType.HyperPay,
                        EntityType = recurringPayment.EntityType,
                        Msisdn = recurringPayment.Msisdn,
                        PaymentFlowStatus = (int)PaymentFlowStatus.Initiated,
                        RecurringPaymentId = recurringPayment.Id
                    });

                    // Only a first attempt, one with no ExpectedMonthlyDate, schedules a retry and
                    // moves MonthlyDate forward. A second attempt reuses the dates already set.
                    if (!recurringPayment.ExpectedMonthlyDate.HasValue)
                    {
                        // The retry run of this job is scheduled 24 hours after the current
                        // MonthlyDate, after conversion with ToARTimeZone.
                        var secondPaymentDate = TimeZoneHelper.ToARTimeZone(recurringPayment.MonthlyDate.Value).AddHours(24);

                        BackgroundJob.Schedule(() => MakeRecurringPayment(), secondPaymentDate);

                        if (prevPayment is null)
                        {
                            // ExpectedMonthlyDate keeps the month being charged, so the retry run
                            // can look up that month's payment after MonthlyDate has moved on.
                            recurringPayment.ExpectedMonthlyDate = recurringPayment.MonthlyDate;
                        }

                        // With setForNextMonth true and now set to the current MonthlyDate, the
                        // cycle day itself counts as passed and the date moves one month ahead.
                        // Without a previous payment, the current UTC time is the base instead.
                        recurringPayment.MonthlyDate = await GetMonthlyDateOfNextPayment(recurringPayment.StartDate, recurringPayment.EndDate, recurringPayment.Msisdn, true, prevPayment is null ? (DateTime?)null : recurringPayment.MonthlyDate);

                        // A MinValue result means the next cycle falls after EndDate, so the
                        // schedule is finished.
                        if (recurringPayment.MonthlyDate == DateTime.MinValue)
                        {
                            recurringPayment.Status = RecurringPaymentStatus.Completed;
                        }

                        await _recurringPaymentRepository.Update(recurringPayment);

                        _logger.LogInformation($"@MakeRecurringPayment: recurringPayment ID: {recurringPayment.Id} was updated successfully on first attempt, new monthly date: {recurringPayment.MonthlyDate}");
                    }

                    _logger.LogInformation($"@MakeRecurringPayment: new bill has to be fired, now creating a payment record...");

                    // The order model is built from the new payment, the creator and the creator's
                    // latest address. The flag tells the creator whether the month's previous
                    // payment is still pending.
                    var order = await _orderFactory.GetOrderCreator<FullOrderDTO, BaseOrderModel>().FetchRecurringOrderModel(vatPaymentRecord, creator, creatorAddress, prevPayment?.Status == PaymentStatus.Pending, prevPayment);
                    var orderType = _orderFactory.GetOrderType(order.OrderType);
                    // The merchant reference of the new payment serves as the merchant transaction
                    // id for completion, and the language is fixed to English.
                    await this.CompleteOrder(new ConfirmPaymentRequest { MerchantTransactionId = vatPaymentRecord.MerchantReference }, orderType, vatPaymentRecord.ClientId, vatPaymentRecord, null, order, null, ServiceLanguage.English);

                    _logger.LogInformation($"@MakeRecurringPayment: CompleteOrder completed successfully for client :{recurringPayment.ClientId}");
                }
                catch (Exception exception)
                {
                    _logger.LogError(exception, "Recurring Payment: {id}, Failed to process payment due to exception, please check recurring payment log for more details for msisdn: {msisdn}", recurringPayment.Id, recurringPayment.Msisdn);
                }
            }
        }

        /// <summary>
        /// Cancels one recurring payment and marks it deleted. Only its creator (AddedBy) or its
        /// payer may do this; AddedBy.Value throws when AddedBy is null.
        /// </summary>
        public async Task SoftDeleteRecurringPayment(int id, int clientId)
        {
            var recurringPayment = await _recurringPaymentRepository.Find(id);
            if (recurringPayment is null)
            {
                throw new KSAException(KSAExceptionCode.Payment.RecurringPaymentNotFound);
            }

            if (clientId != recurringPayment.AddedBy.Value && clientId != recurringPayment.ClientId)
            {
                throw new KSAException(KSAExceptionCode.General.UnAuthorizedAccess);
            }

            recurringPayment.IsDeleted = true;
            recurringPayment.Status = RecurringPaymentStatus.Cancelled;

            await _recurringPaymentRepository.Update(recurringPayment);
        }

        /// <summary>
        /// Cancels and soft-deletes every recurring payment returned for the client, saving each
        /// record on its own.
        /// </summary>
        public async Task SoftDeleteRecurringPaymentFromAllAccounts(int clientId)
        {
            var recurringPayments = await _recurringPaymentRepository.GetAllByClientId(clientId);

            if (recurringPayments is not null && recurringPayments.Any())
            {
                foreach (var recurringPayment in recurringPayments)
                {
                    recurringPayment.IsDeleted = true;
                    recurringPayment.Status = RecurringPaymentStatus.Cancelled;
                    await _recurringPaymentRepository.Update(recurringPayment);
                    // Blocks the current thread for 100 ms between updates; the wait is
                    // synchronous and does not yield the task.
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Enables or disables a recurring payment for its creator or payer and returns the updated
        /// summary in the requested language.
        /// </summary>
        public async Task<RecurringPaymentSummaryResponse> UpdateRecurringPaymentStaus(UpdateRecurringPaymentStatus request, int clientId, ServiceLanguage language)
        {
            var recurringPayment = await _recurringPaymentRepository.Find(request.Id);

            if (recurringPayment is null)
            {
                throw new KSAException(KSAExceptionCode.Payment.RecurringPaymentNotFound);
            }

            if (clientId != recurringPayment.AddedBy.Value && clientId != recurringPayment.ClientId)
            {
                throw new KSAException(KSAExceptionCode.General.UnAuthorizedAccess);
            }

            // Disabling only sets Cancelled and leaves MonthlyDate unchanged.
            if (!request.IsEnabled)
            {
                recurringPayment.Status = RecurringPaymentStatus.Cancelled;
            }
            else
            {
                _logger.LogInformation($"@MakeRecurringPayment: Monthly date for client: {recurringPayment.ClientId} before update: {recurringPayment.MonthlyDate}");
                // Enabling recalculates MonthlyDate from the current time using the stored start
                // and end dates, so an old cycle date is never reused.
                recurringPayment.MonthlyDate = await GetMonthlyDateOfNextPayment(recurringPayment.StartDate, recurringPayment.EndDate, recurringPayment.Msisdn);

                // If the end date has already passed, the record is Cancelled even though
                // IsEnabled is set to true below.
                if (recurringPayment.MonthlyDate == DateTime.MinValue)
                {
                    recurringPayment.Status = RecurringPaymentStatus.Cancelled;
                }
                else
                {
                    recurringPayment.Status = RecurringPaymentStatus.Active;
                }
            }

            recurringPayment.IsEnabled = request.IsEnabled;
            await _recurringPaymentRepository.Update(recurringPayment);

            return new RecurringPaymentSummaryResponse(recurringPayment, language);
        }

        /// <summary>
        /// Lists the recurring payments a client created, plus the one the client pays for. An
        /// unknown creator id gives ClientNotFound.
        /// </summary>
        public async Task<IEnumerable<RecurringPaymentSummaryResponse>> GetAllRecurringPayments(int creatorId, ServiceLanguage language)
        {
            var result = new List<RecurringPaymentSummaryResponse>();
            var creator = await _clientMsisdnRepository.Get(creatorId);

            if (creator is null)
            {
                throw new KSAException(KSAExceptionCode.Client.ClientNotFound);
            }

            var recurringPayments = await GetAll(creatorId);
            if (recurringPayments is not null && recurringPayments.Any())
            {
                foreach (var item in recurringPayments)
                {
                    result.Add(new RecurringPaymentSummaryResponse(item, language));
                }
            }

            return result;
        }

        /// <summary>
        /// Derives the account type label from the MSISDN without its country code before storing
        /// the record.
        /// </summary>
        public async Task<RecurringPayment> AddRecurringPayment(RecurringPayment recurringPayment)
        {
            recurringPayment.AccountType = GetAccountType(recurringPayment.Msisdn.RemoveCountryCode());

            return await _recurringPaymentRepository.Add(recurringPayment);
        }

        /// <summary>
        /// Returns the next charge time: the bill cycle day of the chosen month at the last second
        /// of that day in the AR time zone, expressed in UTC. The cycle day comes from the
        /// account's BillCycleType and falls back to 28 when the lookup fails or returns nothing.
        /// Returns DateTime.MinValue when the result is later than endDate.
        /// </summary>
        public async Task<DateTime> GetMonthlyDateOfNextPayment(DateTime? startDate, DateTime? endDate, string msisdn, bool setForNextMonth = false, DateTime? now = null)
        {
            QueryAcctInfoRspMsg clientInfo = null;
            try
            {
                // A failed account lookup is only logged, so the calculation continues with the
                // default cycle day.
                clientInfo = await _accountHuaweiService.QueryAccountInformationBase(msisdn.RemoveCountryCode());
            }
            catch (Exception e)
            {
                _logger.LogError(e, "error occurred while querying customer info @GetMonthlyDateOfNextPayment for " + msisdn);
            }

            var billCycleType = clientInfo?.Account?.BillCycleType ?? 28;
            
            _logger.LogInformation($"@GetMonthlyDateOfNextPayment Found BillCycleType: {billCycleType} for user: {msisdn}");

            // The base moment is the given now, which callers pass as the previous MonthlyDate, or
            // else the current UTC time.
            var month = (now ?? DateTime.UtcNow);
            if (startDate.HasValue && startDate.Value > month)
            {
                // A start date in a later month moves the base forward by the whole-month
                // difference: base in month 3 and start in month 5 of the next year gives (1 * 12)
                // + 5 - 3 = 14 months.
                month = month.AddMonths((startDate.Value.Year - month.Year) * 12 + startDate.Value.Month - month.Month);
            }
            // for conditions: 1) no start date & day(now) > maxDay,
            //                 2) start date is present & day(startDate) > maxDay (or next month),
            //                 3) set for next month cycle called after first trigger, and considering FE inputs were for the same month.
            if ((!startDate.HasValue && TimeZoneHelper.ToARTimeZone(month).Day > billCycleType) ||
                (startDate.HasValue && TimeZoneHelper.ToARTimeZone(startDate.Value).Day > billCycleType) ||
                (setForNextMonth && TimeZoneHelper.ToARTimeZone(month).Day >= billCycleType))
            {
                // Only one month is added even when several conditions hold. With cycle day 28 and
                // a local day of 29, the charge moves to the next month's 28th.
                month = month.AddMonths(1);
            }

            // With a +3 hour offset this gives 24 - 3 = 21, so the result is 20:59:59 UTC, which
            // is 23:59:59 local time on the cycle day.
            var offsetHours = Convert.ToInt32(24 - TimeZoneHelper.GetARTimeZone().BaseUtcOffset.TotalHours);
            // The cycle day is used as the day of the month directly. The DateTime constructor
            // throws ArgumentOutOfRangeException if that day does not exist in the chosen month.
            var result = new DateTime(month.Year, month.Month, billCycleType, offsetHours - 1, 59, 59);

            // MinValue is the sentinel every caller checks to detect that the schedule has ended.
            if (endDate.HasValue && result > endDate.Value)
            {
                result = DateTime.MinValue;
            }

            _logger.LogInformation("@GetMonthlyDateOfNextPayment result for user: " + msisdn + " is: " + result.ToString());
            return result;
        }

        /// <summary>
        /// Gathers the records a client created and, if none of them names the client as payer,
        /// adds the single record where the client is the payer.
        /// </summary>
        private async Task<List<RecurringPayment>> GetAll(int clientId)
        {
            var result = new List<RecurringPayment>();
            var recurringPayments = await _recurringPaymentRepository.GetAllByCreatorId(clientId);

            if (recurringPayments is not null && recurringPayments.Any())
            {
                result.AddRange(recurringPayments);
            }

            if (!result.Any(x => x.ClientId == clientId))
            {
                var payer = await _recurringPaymentRepository.GetByClientId(clientId);
                if (payer is not null)
                {
                    result.Add(payer);
                }
            }

            return result;
        }

        /// <summary>
        /// Charges the due amount against the stored HyperPay registration and turns the outcome
        /// into a payment status and a recurring status, which is assigned to the record but not
        /// saved. The response Id, or a descriptive text when an exception occurred, is stored as
        /// the payment's CheckoutId.
        /// </summary>
        private async Task<BaseHyperPayResponse> RetryFailedRecurringPayment(RecurringPayment recurringPayment, Payment paymentRecord, decimal dueAmount)
        {
            BaseHyperPayResponse response;
            RecurringPaymentStatus newStatus;

            _logger.LogInformation($"@RetryFailedRecurringPayment started a log here for Data :{recurringPayment.Msisdn}");

            try
            {
                response = this.RepeatedRecurringPayment(paymentRecord, recurringPayment.HyperPayRegistrationId, dueAmount);
                // Both a success code and a non-success code that ValidateResponseCode accepts
                // leave the payment Pending and the schedule Active, so the status check settles
                // the result later.
                if (response.Result.Code == HyperPayStatus.Success)
                {
                    _logger.LogInformation($"@RetryFailedRecurringPayment HyperPayStatus.Success :{recurringPayment.Msisdn}");

                    paymentRecord.Status = PaymentStatus.Pending;
                    newStatus = RecurringPaymentStatus.Active;
                }
                else
                {
                    _logger.LogInformation($"@RetryFailedRecurringPayment else , and ValidateResponseCode : {response.Result.Code} | hyprpay failed for msisdn: {recurringPayment.Msisdn}");

                    await ValidateResponseCode(response?.Result, paymentRecord);

                    _logger.LogInformation($"@RetryFailedRecurringPayment Second validation :{recurringPayment.Msisdn}");

                    paymentRecord.Status = PaymentStatus.Pending;
                    newStatus = RecurringPaymentStatus.Active;
                }
            }
            catch (KSAException)
            {
                _logger.LogInformation($"@RetryFailedRecurringPayment KSAException :{recurringPayment.Msisdn}");

                response = new BaseHyperPayResponse() { Id = "KSAException" };
                paymentRecord.Status = PaymentStatus.Pending;
                newStatus = RecurringPaymentStatus.Active;
            }
            catch (HyperPayException ex)
            {
                _logger.LogInformation($"@RetryFailedRecurringPayment : {ex.Result.Code} | hyprpay failed for msisdn: {recurringPayment.Msisdn}");

                response = new BaseHyperPayResponse() { Id = $"HyperPayException : {ex.Message}" };
                paymentRecord.Status = PaymentStatus.Failed;

                if (recurringPayment.LastApprovalDate.HasValue)
                {
                    newStatus = RecurringPaymentStatus.Completed;
                }
                else
                {
                    newStatus = RecurringPaymentStatus.Failed;
                }
            }
            catch (Exception ex)
            {
                _logger.LogInformation($"@RetryFailedRecurringPayment Exception :{recurringPayment.Msisdn}");

                _logger.LogError(ex, $"Error from HyperPay for: {paymentRecord.Msisdn}");
                response = new BaseHyperPayResponse() { Id = "Unexpected error from HyperPay, the error message might contain more details." };
                paymentRecord.Status = PaymentStatus.Failed;

                if (recurringPayment.LastApprovalDate.HasValue)
                {
                    newStatus = RecurringPaymentStatus.Completed;
                }
                else
                {
                    newStatus = RecurringPaymentStatus.Failed;
                }
            }
            paymentRecord.CheckoutId = response.Id;
            await _paymentRepository.Update(paymentRecord);

            recurringPayment.Status = newStatus;

            return response;
        }

        /// <summary>
        /// Starts status polling for accepted charges. Any other result code throws
        /// RecurringPaymentGotCancelled, which the recurring job catches and logs per record.
        /// </summary>
        private async Task HandleFailedRecurringPayment(Payment paymentEntity, BaseHyperPayResponse response, RecurringPayment recurringPayment)
        {
            switch (response.Result.Code)
            {
                case var _ when HyperPayStatus.IsSuccess(response.Result.Code):
                    {
                        // A pending code is checked again after the configured interval, while a
                        // settled success code is checked at once.
                        if (HyperPayStatus.IsPending(response.Result.Code))
                        {
                            BackgroundJob.Schedule(() => RetryCheckStatus(paymentEntity.Id), _config.PaymentsBackgroundConfig.RetryCheckStatusInterval);
                        }
                        else
                        {
                            BackgroundJob.Enqueue(() => RetryCheckStatus(paymentEntity.Id));
                        }
                    }
                    break;

                default:
                    {
                        _logger.LogError($"@HandleFailedRecurringPayment Issue :{recurringPayment.Msisdn}");
                        _logger.LogError($"Payment Failed for: {paymentEntity.Msisdn} with: {response.Result.Code},{response.Result.Description}");
                        throw new KSAException(KSAExceptionCode.Payment.RecurringPaymentGotCancelled);
                    }
            }
        }

        #region Validations
        /// <summary>
        /// Rejects a new recurring payment before anything is stored. It requires a name and an
        /// MSISDN, and start and end dates exactly when the MonthlyDate flag is off. It enforces a
        /// unique name and number and the per-user limit, and the amount must be 0 or at least the
        /// minimum partial amount. The number's primary plan must be a postpaid subscription.
        /// </summary>
        private async Task ValidateAddRecurringPaymentRequest(RecurringPaymentRequest request, int creatorId)
        {
            if (string.IsNullOrEmpty(request.Name))
            {
                throw new KSAException(KSAExceptionCode.Payment.RecurringPaymentCanNotHaveEmptyName);
            }
            if (string.IsNullOrEmpty(request.Msisdn))
            {
                throw new KSAException(KSAExceptionCode.Payment.UnableToRegisterOnMSISDN);
            }
            // With the MonthlyDate flag set no dates are allowed; without it both dates are
            // required.
            if (!request.MonthlyDate)
            {
                if (!request.StartDate.HasValue || !request.EndDate.HasValue)
                {
                    throw new KSAException(KSAExceptionCode.Payment.RecurringPaymentMustHaveStartAndEndDate);
                }
            }
            if (request.MonthlyDate)
            {
                if (request.StartDate.HasValue || request.EndDate.HasValue)
                {
                    throw new KSAException(KSAExceptionCode.Payment.RecurringPaymentMustHaveStartAndEndDate);
                }
            }
            if ((request.StartDate.HasValue && !request.EndDate.HasValue) ||
                (!request.StartDate.HasValue && request.EndDate.HasValue))
            {
                throw new KSAException(KSAExceptionCode.Payment.InvalidRecurringDateRangeDefinition);
            }
            if (request.StartDate.HasValue)
            {
                if (request.EndDate.HasValue)
                {
                    // Equal start and end dates are rejected, so the range must be strictly
                    // increasing.
                    if (request.StartDate.Value >= request.EndDate.Value)
                    {
                        throw new KSAException(KSAExceptionCode.Payment.InvalidRecurringDateRangeDefinition);
                    }
                }
            }
            var existingRecurringPayments = await GetAll(creatorId);
            // Names are compared case-insensitively within the creator's own list.
            if (existingRecurringPayments.Any(x => x.Name.ToLower() == request.Name.ToLower()))
            {
                throw new KSAException(KSAExceptionCode.Payment.RecurringPaymentCanNotHaveDuplicateNames);
            }
            // This comparison uses the MSISDN as sent. The next check searches all records by the
            // number without its country code.
            if (existingRecurringPayments.Any(x => x.Msisdn == request.Msisdn))
            {
                throw new KSAException(KSAExceptionCode.Payment.RecurringPaymentIsAlreadyRegistered);
            }
            if (await _recurringPaymentRepository.GetByMsisdn(request.Msisdn.RemoveCountryCode()) != null)
            {
                throw new KSAException(KSAExceptionCode.Payment.RecurringPaymentIsAlreadyRegistered);
            }
            // The limit is reached when the count equals the configured maximum.
            if (existingRecurringPayments is not null && existingRecurringPayments.Count() == _config.General.MaxAutoPaymentRecordsPerUser)
            {
                throw new KSAException(KSAExceptionCode.Payment.TooManyActiveRecurringPayments);
            }

            // An amount of 0 bypasses the minimum check.
            if (request.Amount < _config.General.MinPartialBillAmount && request.Amount != 0)
            {
                throw new KSAException(KSAExceptionCode.Payment.InvalidRecurringPaymentAmount);
            }

            var purchasedPrimaryPlan = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(request.Msisdn.RemoveCountryCode());

            // The purchased offering id is matched as a string against the cached plans; a plan
            // that is not found is passed to GetPaymentType as null.
            if (_accountsReceivablesHuaweiService.GetPaymentType(
                (await GetCachedPrimaryPlans())
                .Where(x => x.OfferingId == purchasedPrimaryPlan.Id.ToString()).FirstOrDefault()
                ) != PaymentType.PostPaidSubscription)
            {
                throw new KSAException(KSAExceptionCode.Payment.PrimaryPlanDoesNotSupportRecurringPayment);
            }
        }
        #endregion
        /// <summary>
        /// Maps the MSISDN type to the label stored in AccountType; every other type gives an empty
        /// string.
        /// </summary>
        private string GetAccountType(string msisdn)
        {
            switch (_individualService.GetMsisdnType(msisdn.RemoveCountryCode()))
            {
                case IndividualServiceMsisdnType.Postpaid:
                    return "Voice Postpaid";
                case IndividualServiceMsisdnType.PostpaidData:
                    return "Data Postpaid";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns all primary plans from the memory cache, loading them from the repository on a
        /// miss.
        /// </summary>
        private async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            var key = CLIENT_PRIMARY_PLANS_KEY;

            // With CachingEnableFreeCache on, the entry is removed first, so every call reloads
            // from the repository.
            if (_config.General.CachingEnableFreeCache)
            {
                _memoryCache.Remove(key);
            }

            var allPrimaryPlans = await _memoryCache.GetOrCreateAsync(key, async entry =>
            {
                // The entry expires at whichever comes first: the absolute lifetime or the sliding
                // window without access, both counted in days from configuration.
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_config.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_config.General.cachingSlidingExpirationDays));
                return await _primaryPlanRepository.GetAll();
            });

            return allPrimaryPlans;
        }
    }
}

/*
 * Creates HyperPay checkout payments for orders and builds e-invoice line items for paid orders.
 * CreatePayment checks the request, the order and the feature switches, then resolves the client.
 * For SIM and EXTRA_SIM orders it returns an existing payment when one is already stored.
 * Otherwise it stores a WAITING payment and takes one of two paths: a positive amount schedules a
 * background status recheck and calls the checkout API for a checkout id, while a qualifying free
 * order is marked paid and completed at once. SetTransactionRequest turns an order and its payment
 * into invoice items according to the order type, uses AddSecondaryPlanItem for add-on plans, and
 * sends the invoice. All collaborators are resolved once in the constructor and kept in readonly
 * fields.
 */
using ClosedXML.Excel;
using Hangfire;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TorroRex.Common.Enums;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.HyperPayModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.API.Models.PaymentModels.Responses;
using TorroRex.Entities.API.Models.SalesAppModels;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Services.Contracts.Semati;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public partial class HyperPayService : BaseHyperPayService, IHyperPayService
    {
        /// <summary>
        /// Collaborators resolved once from the service provider in the constructor. No method
        /// below reassigns them.
        /// </summary>
        private readonly IRandomGeneratorService _randomGeneratorService;
        private readonly IClientRepository _clientRepository;
        private readonly IClientAddressRepository _clientAddressRepository;
        private readonly IPaymentRepository _paymentRepository;
        private readonly IOtoOrderService _orderService;
        private readonly IPrimaryPlanService _primaryPlanService;
        private readonly IOtoOrderRepository _orderRepository;
        private readonly IOrderFactory _orderFactory;
        public const int MAX_RETRY_COUNT = 2;
        public const int CHECK_STATUS_MAX_TRIAL_COUNT = 3;
        public const int INITIALIZE_RECURRING_PAYMENT_FEES = 1;
        public const string INITIALIZE_RECURRING_PAYMENT_ORDERID = "Initial Auto Payment";
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        private readonly IAccountsReceivablesHuaweiService _accountsReceivablesHuaweiService;
        private readonly IAdjustService _adjustService;
        private readonly IClientService _clientService;
        private readonly IEInvoiceService _eInvoiceService;
        private readonly IExtraSimOtoOrderRepository _extraSimOtoOrder;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly ISecondaryPlanRepository _secondaryPlanRepository;
        private readonly IMappingRepository _mappingRepository;
        private readonly IRecurringPaymentRepository _recurringPaymentRepository;
        private readonly IBillingHuaweiService _billingHuaweiService;
        private readonly ISmsService _smsService;
        private readonly IAccountHuaweiService _accountHuaweiService;
        private readonly IIndividualService _individualService;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly IGlobalSettingsService _globalSettingsService;
        private readonly IRechargeDenominationService _rechargeDenominationService;
        private readonly IAcquisitionPromoCodeLogRepository _PromoLogRepository;
        private readonly IAcquisitionPromoCodeService _PromoLogService;
        private readonly IReferralCodeLogRepository _referralLogRepository;
        private readonly IEncryptionService _encryptionService;
        private readonly IUtilityHuaweiService _utilityHuaweiService;
        private readonly ICommitmentRepository _commitmentRepository;
        private readonly IAcquisitionPromoCodeLogRepository _acquisitionPromoCodeLogRepository;
        /// <summary>
        /// Fixed cache key string. It stays unchanged and is never built per client.
        /// </summary>
        private const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";
        private const int DEF_MAX_ORDER_ID_LENGTH = 40;
        private const int DEF_MIN_ORDER_ID_LENGTH = 20;

        /// <summary>
        /// Resolves each dependency through the provider's extension getters and passes the memory
        /// cache to the base constructor. _acquisitionPromoCodeLogRepository and
        /// _PromoLogRepository are both filled from GetAcquisitionPromoCodeLogRepository.
        /// </summary>
        public HyperPayService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _randomGeneratorService = serviceProvider.GetRandomGeneratorService();
            _clientRepository = serviceProvider.GetClientRepository();
            _clientAddressRepository = serviceProvider.GetClientAddressRepository();
            _paymentRepository = serviceProvider.GetPaymentRepository();
            _orderService = serviceProvider.GetOtoOrderService();
            _primaryPlanService = serviceProvider.GetPrimaryPlanService();
            _orderRepository = serviceProvider.GetOtoOrderRepository();
            _orderFactory = serviceProvider.GetOrderFactory();
            _accountsReceivablesHuaweiService = serviceProvider.GetArHuaweiService();
            _clientMsisdnRepository = serviceProvider.GetClientMsisdnRepository();
            _adjustService = serviceProvider.GetAdjustService();
            _clientService = serviceProvider.GetClientService();
            _eInvoiceService = serviceProvider.GetInvoiceService();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _secondaryPlanRepository = serviceProvider.GetSecondaryPlanRepository();
            _mappingRepository = serviceProvider.GetMappingRepository();
            _recurringPaymentRepository = serviceProvider.GetRecurringPaymentRepository();
            _billingHuaweiService = serviceProvider.GetBillingHuaweiService();
            _smsService = serviceProvider.GetSmsService();
            _accountHuaweiService = serviceProvider.GetAccountHuaweiService();
            _individualService = serviceProvider.GetIndividualSematiService();
            _offeringHuaweiService = serviceProvider.GetOfferingHuaweiService();
            _rechargeDenominationService = serviceProvider.GetRechargeDenominationService();
            _globalSettingsService = serviceProvider.GetGlobalSettingsService();
            _extraSimOtoOrder = serviceProvider.GetExtraSimOtoOrderRepository();
            _PromoLogRepository = serviceProvider.GetAcquisitionPromoCodeLogRepository();
            _PromoLogService = serviceProvider.GetAcquisitionPromoCodeService();
            _referralLogRepository = serviceProvider.GetReferralCodeLogRepository();
            _encryptionService = serviceProvider.GetEncryptionService();
            _utilityHuaweiService = serviceProvider.GetUtilityHuaweiService();
            _commitmentRepository = serviceProvider.GetCommitmentRepository();
            _acquisitionPromoCodeLogRepository = serviceProvider.GetAcquisitionPromoCodeLogRepository();
        }

        /// <summary>
        /// Create an online (checkout) payment for hyper pay processor
        /// </summary>
        /// <param name="clientId">[OPTIONAL] client id; when null, the client of the order is used</param>
        /// <param name="language">language enum</param>
        /// <param name="deviceType">Device type enum</param>
        public async Task<CheckOutResponse> CreatePayment(CreateHyperPayRequest request, int? clientId, ServiceLanguage language, DeviceType deviceType)
        {
            // The trace runs before the null check, so a null request is logged as the JSON text
            // "null" and then rejected below.
            _logger.LogTrace("Checkout payment FE request: {data}", JsonConvert.SerializeObject(request));

            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.General.ReqiredParameters);
            }

            // Later checks read only order.Base, the order's core record: type, bought item,
            // client, plan and number tier.
            var order = await _orderService.GetFullOrder(request.AssociatedOrderId);

            if (order == null)
            {
                throw new KSAException(KSAExceptionCode.Order.OrderNotFound);
            }

            // This is awaited before anything is written, so if it throws, no payment row exists
            // for the rejected request.
            await ValidatePaymentAmountWithOrder(request.Amount, order.Base, request.CommitmentId);

            // Feature switches from app settings. A disabled extra-SIM or SIM-replacement flow is
            // rejected with the generic order-creation error, not a HyperPay-specific one.
            if (_appSettings.DisabledServices.IsExtraSimDisabled && order.Base.Type == OrderType.ADD_SIM)
            {
                throw new KSAException(KSAExceptionCode.General.OrderCreationFailed);
            }

            if (_appSettings.DisabledServices.IsSimReplacementDisabled && order.Base.Type == OrderType.REPLACE_SIM)
            {
                throw new KSAException(KSAExceptionCode.General.OrderCreationFailed);
            }

            // An explicit clientId takes priority. Without one, the payment is charged to the
            // order's owner.
            Entities.Database.Models.Client client = null;
            if (clientId.HasValue)
            {
                client = await _clientRepository.Find(clientId.Value);
            }
            else if (!clientId.HasValue)
            {
                client = await _clientRepository.Find(order.Base.ClientId);
            }

            if (client == null)
            {
                throw new KSAException(KSAExceptionCode.Client.UserNotFound);
            }
            // clientId is overwritten with the found client's id, so GetValueOrDefault on the new
            // record always returns a real id.
            clientId = client.Id;

            // For SIM and EXTRA_SIM orders, an existing payment is returned instead of creating a
            // second one. Example with stored amounts 0 and 115: a request for 115 returns the 115
            // record, 0 throws FreeOrder, and 100 throws WrongAmount. If every stored amount is 0,
            // a request for 0 returns that zero-amount record.
            if (order.Base.Type == OrderType.SIM || order.Base.Type == OrderType.EXTRA_SIM)
            {
                var existingPayments = await _paymentRepository.GetManyByOrderId(request.AssociatedOrderId);

                if (existingPayments != null && existingPayments.Any())
                {
                    var maxAmount = existingPayments.Max(p => p.Amount);
                    if (maxAmount > decimal.Zero && request.Amount == decimal.Zero)
                    {
                        throw new KSAException(KSAExceptionCode.HyperPay.FreeOrder);
                    }
                    else if (maxAmount != request.Amount)
                    {
                        throw new KSAException(KSAExceptionCode.HyperPay.WrongAmount);
                    }
                    // First is safe here because the amount filter matches the maximum just taken
                    // from the same list.
                    var existinPayment = existingPayments.First(x => x.Amount == maxAmount);
                    return new CheckOutResponse(existinPayment.Id, existinPayment.MerchantReference, existinPayment.Email, existinPayment.CheckoutId);
                }
            }

            // The merchant reference is stored on the new record and also sent in the checkout
            // request, so both refer to the same payment.
            var merchantId = await GenerateMerchantReference();
            // Every path from here stores a WAITING record, including zero-amount orders. That
            // status changes below only on the free-order path.
            var amount = request.Amount;


            // store in db
            var paymentEntity = await _paymentRepository.Add(new Entities.Database.Models.Payment
            {
                ClientId = clientId.GetValueOrDefault(),
                Email = !string.IsNullOrWhiteSpace(client.CommunicationEmail) ? client.CommunicationEmail : client.Email,
                CreatedDate = DateTime.UtcNow,
                Status = PaymentStatus.WAITING,
                MerchantReference = merchantId,
                AssociatedOrderId = request.AssociatedOrderId,
                Amount = request.Amount,
                PaymentMethod = request.PaymentMethod,
                PaymentSystemType = PaymentSystemType.HyperPay,
                EntityType = request.EntityType
            });

            // Free order
            bool IsFreeOrder = false;
            // An extra SIM counts as free when the amount is zero or the client is postpaid. A
            // postpaid client with a positive amount still takes the scheduled-check branch,
            // because the amount test is evaluated first.
            bool IsFreeExtraSIMs = (order.Base.BoughtItemName == nameof(BoughtItemEnum.ExtraSIM) && paymentEntity.Amount == decimal.Zero) ||
                (order.Base.BoughtItemName == nameof(BoughtItemEnum.ExtraSIM) && client.PaymentType == PaymentType.POSTPAID);

            // A junior SIM is free only when both conditions hold: the amount is zero and the
            // number tier is Special.
            bool IsFreeJoniorSIM = (order.Base.BoughtItemName == nameof(BoughtItemEnum.BlueJunior)) &&
                paymentEntity.Amount == decimal.Zero && order.Base.NumberTier == NumberTiers.Special;

            // A zero-amount SIM replacement completes immediately only if IsSimReplacementfree is
            // also set, as checked in the free-order condition.
            bool isSimReplacement = order.Base.BoughtItemName == nameof(BoughtItemEnum.SimReplacement) &&
                paymentEntity.Amount == decimal.Zero;

            // For a SIM purchase, the plan's IsZeroPackage decides whether it is free.
            // SelectedPlanId.Value throws InvalidOperationException if the order has no plan.
            if (order.Base.BoughtItemName == nameof(BoughtItemEnum.SIM))
            {
                var plan = await _primaryPlanService.GetPlanDetails(order.Base.SelectedPlanId.Value);

                amount = request.Amount;

                IsFreeOrder = plan.IsZeroPackage;
            }

            // A positive amount schedules a Hangfire job that calls RetryCheckStatus with this
            // payment id after the configured interval. The job is scheduled before the checkout
            // call, so it still runs even if that call fails. A zero amount that matches none of
            // the free rules leaves the payment WAITING and makes no checkout call.
            if (paymentEntity.Amount > decimal.Zero)
            {
                BackgroundJob.Schedule(() => RetryCheckStatus(paymentEntity.Id), _appSettings.PaymentsBackgroundConfig.RetryCheckStatusInterval);
            }
            else if (IsFreeOrder || IsFreeExtraSIMs || IsFreeJoniorSIM || (isSimReplacement && _appSettings.General.IsSimReplacementfree))
            {
                _logger.LogTrace("update Payment Status for order Id :{id}", paymentEntity.AssociatedOrderId);
                // The payment is marked SUCCESS, then the order is set to PAID, and only then is
                // completion run. This gives CompleteOrderProcess an already-settled payment and
                // order.
                paymentEntity.Status = PaymentStatus.SUCCESS;
                await _paymentRepository.Update(paymentEntity);
                await _orderRepository.UpdateOrderPaymentStatus(paymentEntity.AssociatedOrderId, DeliveryPaymentStatus.PAID);
                await CompleteOrderProcess(paymentEntity, language);
                _logger.LogTrace("order Id completed : {id}", paymentEntity.AssociatedOrderId);
            }

            BaseHyperPayResponse response = null;
            // The gateway is called only for positive amounts. For free orders, response stays
            // null, so the returned checkout id is null.
            if (request.Amount > decimal.Zero)
            {
                // The address comes from the order's client, not from a clientId passed in by the
                // caller.
                var address = await _clientAddressRepository.GetLatestAddress(order.Base.ClientId);

                // Call checkout API to provide widget Id
                var checkoutRequest = new CheckOutRequest(request.EntityType, amount, client, merchantId, address, paymentEntity.CreatedDate);

                try
                {
                    // PostRequest runs synchronously. The null-conditional passes a null result to
                    // ValidateResponseCode when there is no response. If that call returns,
                    // response.Id then throws NullReferenceException, which the catch turns into
                    // FailedToCheckout.
                    response = PostRequest<BaseHyperPayResponse>(ConstructCheckoutUrl(), ConstructCheckoutParams(checkoutRequest, false));
                    await ValidateResponseCode(response?.Result, paymentEntity);

                    paymentEntity.CheckoutId = response.Id;
                    await _paymentRepository.Update(paymentEntity);
                }
                catch (System.Exception e) when (e.GetType() != typeof(KSAException))
                {
                    // The filter compares exact types, so a KSAException passes through unchanged
                    // while any other exception, including a KSAException subclass, becomes
                    // FailedToCheckout. On failure, the stored payment keeps status WAITING and
                    // has no CheckoutId.
                    _logger.LogError("Failed to checkout payment @Hyperpay. Message: {message}", e);
                    throw new KSAException(KSAExceptionCode.HyperPay.FailedToCheckout);
                }
            }
            _logger.LogTrace("payment record is added with id: {data}", paymentEntity.Id.ToString());
            // Uses the same email preference as the stored record: CommunicationEmail when it is
            // non-blank, otherwise Email.
            string clientEmail = !string.IsNullOrWhiteSpace(client.CommunicationEmail) ? client.CommunicationEmail : client.Email;

            // For fixed-amount recharges, an Adjust RECHARGE_SUCCESSFUL event is submitted as soon
            // as the checkout is created, before any payment status has been confirmed. The
            // decimal amount is cast to float for the event.
            if (order.Base.Type == OrderType.RECHARGE && order.Base.BoughtItemName == nameof(BoughtItemEnum.RechargeAmount))
            {
                var adjustParameters = new AdjustEventRechargeParameters(
                    AdjustEvent.RECHARGE_SUCCESSFUL,
                    paymentEntity.PaymentMethod,
                    paymentEntity.ClientId,
                    paymentEntity.Id,
                    RechargeType.FIXED,
                    RechargeParty.SELF,
                    order.Base.MSISDN,
                    (float)paymentEntity.Amount);
                await _adjustService.SubmitEvent(adjustParameters);
            }
            // A newly created payment returns the checkout id from the gateway, or null for
            // zero-amount orders.
            return new CheckOutResponse(paymentEntity.Id, paymentEntity.MerchantReference, clientEmail, response?.Id);
        }

        /// <summary>
        /// Builds invoice items according to the order type and sends one invoice per payment. The
        /// invoice totals come from payment.Amount, not from the sum of the items.
        /// </summary>
        private async Task SetTransactionRequest(TorroRex.Entities.Database.Models.OtoOrder otoOrder, Entities.Database.Models.Payment payment, ServiceLanguage serviceLanguage)
        {
            _logger.LogTrace("Oto order used to generate Einvoice  {otoOrder} and Client Id {clientId} ,", JsonConvert.SerializeObject(otoOrder), payment.ClientId);

            List<Item> items = new List<Item>();


            // Each extra-SIM row becomes its own item. A null price counts as 0, and a zero price
            // gets zero VAT and a zero total.
            if (otoOrder.Type == OrderType.SIM || otoOrder.Type == OrderType.EXTRA_SIM)
            {
                var extraSimOrderFees = await _extraSimOtoOrder.FindByOtoOrderId(otoOrder.Id);
                foreach (var order in extraSimOrderFees)
                {
                    var fees = order.Price ?? 0;
                    items.Add(new Item
                    {
                        Quantity = 1,
                        ItemName = "Extra Sim",
                        ItemNameAr = "شريحة إضافية",
                        UnitPrice = fees,
                        TotalAmount = fees == 0 ? 0 : (fees + fees.getAmountVAT()),
                        VAT = fees == 0 ? 0 : fees.getAmountVAT()
                    });
                }

                // In this branch, a secondary plan takes precedence over the selected primary
                // plan. The recharge branch below checks them in the opposite order.
                if (otoOrder.SecondaryPlanId != null)
                {
                    await AddSecondaryPlanItem(items, otoOrder);
                }
                else if (otoOrder.SelectedPlanId != null)
                {
                    // If the plan is not found, no plan item is added, but the invoice is still
                    // generated.
                    var plan = await _primaryPlanRepository.GetById(otoOrder.SelectedPlanId.Value);
                    if (plan != null)
                    {
                        // Price is used when the plan has a discount, otherwise OldPrice. Unlike
                        // AddSecondaryPlanItem, there is no fallback when OldPrice is zero.
                        decimal planPrice = plan.HasDiscount ? plan.Price : plan.OldPrice;
                        items.Add(new Item
                        {
                            Quantity = 1,
                            ItemName = plan.DisplayNameEN,
                            ItemNameAr = plan.DisplayNameAR,
                            UnitPrice = planPrice,
                            TotalAmount = planPrice + planPrice.getAmountVAT(),
                            VAT = planPrice.getAmountVAT()
                        });

                        // For non-Special tiers, a number-fee item is added only when the plan
                        // price with VAT, rounded, differs from the payment amount, rounded.
                        // Example: if the plan with VAT is 115 and the payment is 115, no fee item
                        // is added; a payment of 165 adds one. Math.Round uses banker's rounding
                        // by default, so 114.5 becomes 114.
                        if (otoOrder.NumberTier != NumberTiers.Special)
                        {
                            var planFeeWithVat = planPrice + planPrice.getAmountVAT();

                            // If no active number category exists for the tier, the price is null
                            // and .Value throws InvalidOperationException. This happens even when
                            // the plan fee alone matches the payment.
                            decimal? numberTierFeesWithOutVat = (await _mappingRepository.GetActiveNumberCategory(otoOrder.NumberTier))?.Price;
                            var numberTierFeesVat = numberTierFeesWithOutVat.Value + numberTierFeesWithOutVat.Value.getAmountVAT();

                            _logger.LogInformation($"Set Transaction item during onboarding, total amount paid: {payment.Amount}, Plan Fees with VAT: {planFeeWithVat}, Number Tier Fees with VAT: {numberTierFeesVat}");
                            _logger.LogInformation($"Checking if plan fee:{Math.Round(planFeeWithVat)} equals total payment amount: {Math.Round(payment.Amount)}");

                            if (Math.Round(planFeeWithVat) != Math.Round(payment.Amount))
                            {
                                items.Add(new Item
                                {
                                    Quantity = 1,
                                    ItemName = "Number Fees",
                                    ItemNameAr = "سعر الرقم",
                                    UnitPrice = numberTierFeesWithOutVat.Value,
                                    TotalAmount = numberTierFeesVat,
                                    VAT = numberTierFeesWithOutVat.Value.getAmountVAT()
                                });
                            }
                        }
                    }
                }
            }
            else if (otoOrder.Type == OrderType.RECHARGE)
            {
                // A recharge has three cases, in this order: a primary plan, then a secondary
                // plan, then a plain amount.
                _logger.LogTrace("Einvoice for recharge amount {primary} and {sec}", otoOrder?.SelectedPlanId, otoOrder.SecondaryPlanId);
                if (otoOrder.SelectedPlanId != null) // recharge with primary Plan
                {
                    _logger.LogTrace("oto order primary Plan id {id}", otoOrder.SelectedPlanId.Value);
                    // A missing primary plan gives a null here, and plan.HasDiscount on the next
                    // line then throws NullReferenceException.
                    var plan = await _primaryPlanRepository.GetById(otoOrder.SelectedPlanId.Value);
                    decimal planPrice = plan.HasDiscount ? plan.Price : plan.OldPrice;
                    _logger.LogTrace("primary Plan Object {plan}", JsonConvert.SerializeObject(plan));
                    items.Add(new Item
                    {
                        Quantity = 1,
                        ItemName = plan.DisplayNameEN,
                        ItemNameAr = plan.DisplayNameAR,
                        UnitPrice = planPrice,
                        TotalAmount = planPrice + planPrice.getAmountVAT(),
                        VAT = planPrice.getAmountVAT()
                    });
                }
                else if (otoOrder.SecondaryPlanId != null)
                {
                    await AddSecondaryPlanItem(items, otoOrder);
                }
                else
                // Recharge Amount
                {
                    // For a plain recharge, the net price comes from GetAmountWithoutVat, and VAT
                    // is the difference from the paid amount. UnitPrice plus VAT therefore equals
                    // TotalAmount exactly.
                    items.Add(new Item
                    {
                        Quantity = 1,
                        ItemName = "Recharge Amount",
                        ItemNameAr = "إعادة شحن",
                        UnitPrice = GetAmountWithoutVat(payment.Amount),
                        TotalAmount = payment.Amount,
                        VAT = payment.Amount - GetAmountWithoutVat(payment.Amount),
                    });
                }
            }
            else
            {
                // All other order types use the secondary plan when one is set, otherwise a single
                // item for the whole payment.
                if (otoOrder.SecondaryPlanId != null)
                {
                    await AddSecondaryPlanItem(items, otoOrder);
                }
                else
                {
                    // The item is named after the order type. TOPUP shows as "Recharge", and
                    // ADD_SIM, TOPUP and REPLACE_SIM get Arabic labels. Any other type uses the
                    // enum name in both languages.
                    items.Add(new Item
                    {
                        Quantity = 1,
                        ItemName = otoOrder.Type == OrderType.TOPUP ? "Recharge" : Enum.GetName(typeof(OrderType), otoOrder.Type),
                        ItemNameAr = otoOrder.Type == OrderType.ADD_SIM ? "شريحة إضافية" : otoOrder.Type == OrderType.TOPUP ? "إعادة شحن" : otoOrder.Type == OrderType.REPLACE_SIM ? "استبدال الشريحة" : Enum.GetName(typeof(OrderType), otoOrder.Type),
                        UnitPrice = GetAmountWithoutVat(payment.Amount),
                        TotalAmount = payment.Amount,
                        VAT = payment.Amount - GetAmountWithoutVat(payment.Amount)
                    });
                }
            }

            // TotalAmount holds the net amount and VATAmount the remainder, both derived from
            // payment.Amount. These totals can differ from the item sum, for example when the
            // number-fee item is left out.
            var invoice = new InvoiceRequest
            {
                InvoiceDate = DateTime.UtcNow,
                TotalAmount = GetAmountWithoutVat(payment.Amount),
                VATAmount = payment.Amount - GetAmountWithoutVat(payment.Amount),
                Items = items
            };

            _logger.LogTrace("Call Generate invoice request {inv}", JsonConvert.SerializeObject(invoice));

            // The invoice is linked to both the client and the payment through their ids.
            await _eInvoiceService.GenerateInvoice(invoice, payment.ClientId, payment.Id);
        }

        /// <summary>
        /// Adds one item for the order's secondary plan. Callers check SecondaryPlanId for null
        /// first, because .Value throws without it. A missing plan record throws
        /// NullReferenceException on plan.HasDiscount.
        /// </summary>
        private async Task AddSecondaryPlanItem(List<Item> items, Entities.Database.Models.OtoOrder otoOrder)
        {
            _logger.LogTrace("Secondary Plan id = {id}", otoOrder.SecondaryPlanId.Value);
            var plan = await _secondaryPlanRepository.GetById(otoOrder.SecondaryPlanId.Value);
            // Price is used when the plan has a discount or OldPrice is zero, otherwise OldPrice.
            // Example: HasDiscount false, OldPrice 0 and Price 50 gives 50. HasDiscount false,
            // OldPrice 60 and Price 50 gives 60.
            decimal planPrice = plan.HasDiscount || plan.OldPrice == 0 ? plan.Price : plan.OldPrice;
            _logger.LogTrace("Secondary Plan Object {secPlan}", JsonConvert.SerializeObject(plan));
            items.Add(new Item
            {
                Quantity = 1,
                ItemName = plan.DisplayNameEN,
                ItemNameAr = plan.DisplayNameAR,
                UnitPrice = planPrice,
                TotalAmount = planPrice + planPrice.getAmountVAT(),
                VAT = planPrice.getAmountVAT()
            });
        }
    }
}

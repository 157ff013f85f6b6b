/*
 * Creates and completes SIM purchase orders. CreateOrder checks the client, the plans, the SIM
 * type and the number of extra SIMs, and reserves an eSIM profile when one is needed. It then
 * saves the OtoOrder, marks any promo or referral code as used, adds the extra-SIM sub-orders, and
 * links the portability record, delivery details and e-contract to the new order. CompleteOrder
 * runs after payment: it places a delivery request for physical SIMs or completes eSIM orders
 * directly, updates the client status through the given unit of work, reports Adjust events and
 * sends an SMS. The summary email is queued as a background job that runs SendEmail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Hangfire;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.EContractModels;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.MailChimpModel;
using TorroRex.Entities.API.Models.OrderSummaryModels;
using TorroRex.Entities.API.Models.OTOModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.OTOModels.RequestModels;
using TorroRex.Entities.API.Models.OTOModels.ResponseModels;
using TorroRex.Entities.API.Models.PaymentModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.Database;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.InventoryServices;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Extensions;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Strategies.Email;
using Microsoft.Extensions.Logging;

namespace TorroRex.Services.Services.Orders
{
    /// <summary>
    /// Handles SIM orders for the shared order-creation base class, which supplies the
    /// _clientRepository, _orderRepository, _rng, _deliveryService and _deliveryDetailsRepository
    /// members used below.
    /// </summary>
    public class SimOrderCreator : BaseOrderCreator<CreateDeliveryOrderModel, SimOrderView>
    {
        /// <summary>
        /// Each delivery request describes a single purchased item, so the whole paid amount is
        /// reported as one unit.
        /// </summary>
        private const int DEF_PURCHASE_ITEMS_COUNT = 1;

        private readonly IClientAddressRepository _clientAddressRepository;
        private readonly IStoreRepository _storeRepository;
        private readonly ILogger<SimOrderCreator> _logger;
        private readonly ISmsService _smsService;
        private readonly IEContractRepository _eContractRepository;
        private readonly IEmailSendingStrategy<SIMOrderSummaryEmailData> _simOrderSummaryEmailStrategy;
        private readonly IUtilityHuaweiService _utilityHuaweiService;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly ISecondaryPlanRepository _secondaryPlanPlanRepository;
        private readonly IPaymentRepository _paymentRepository;
        private readonly INumberPortabilityRepository _portabilityRepository;
        private readonly IPickEsimService _pickEsimService;
        private readonly IOtoOrderService _otoOrderService;
        private readonly IInventoryHuaweiService _inventoryService;
        private readonly IExtraSimOtoOrderRepository _extraSimOtoOrderService;
        private readonly IAdjustService _adjustService;
        private readonly IMailChimpService _mailChimpService;
        private readonly INationalityService _nationalityService;
        private readonly ICommitmentService _commitmentService;
        private readonly IClientService _clientService;
        private readonly IEContractService _contractService;
        private readonly IAcquisitionPromoCodeService _PromoLogService;
        private readonly IAcquisitionPromoCodeLogRepository _PromoLogRepository;
        private readonly IReferralCodeLogRepository _ReferralLogRepository;
        private readonly IPlanTagRepository _planTagRepository;
        private readonly IPromoCodePoolRepository _poolRepository;

/// <summary>
/// Resolves every dependency from the service provider through the extension getters. The same
/// provider is passed to the base class, which resolves the members this class inherits.
/// </summary>
public SimOrderCreator(IServiceProvider serviceProvider) : base(serviceProvider)
{
    _clientAddressRepository = serviceProvider.GetClientAddressRepository();
    _smsService = serviceProvider.GetSmsService();
    _logger = serviceProvider.GetRequiredService<ILogger<SimOrderCreator>>();
    _storeRepository = serviceProvider.GetStoreRepository();
    _simOrderSummaryEmailStrategy = serviceProvider.GetSIMOrderSummaryEmailStrategy();
    _eContractRepository = serviceProvider.GetEContractRepository();
    _utilityHuaweiService = serviceProvider.GetUtilityHuaweiService();
    _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
    _secondaryPlanPlanRepository = serviceProvider.GetSecondaryPlanRepository();
    _paymentRepository = serviceProvider.GetPaymentRepository();
    _portabilityRepository = serviceProvider.GetNumberPortabilityRepository();
    _pickEsimService = serviceProvider.GetPickEsimService();
    _otoOrderService = serviceProvider.GetOtoOrderService();
    _inventoryService = serviceProvider.GetInventoryHuaweiService();
    _extraSimOtoOrderService = serviceProvider.GetExtraSimOtoOrderRepository();
    _adjustService = serviceProvider.GetAdjustService();
    _mailChimpService = serviceProvider.GetMailChimpService();
    _nationalityService = serviceProvider.GetNationalityService();
    _commitmentService = serviceProvider.GetCommitmentService();
    _clientService = serviceProvider.GetClientService();
    _contractService = serviceProvider.GetEContractService();
    _PromoLogService = serviceProvider.GetAcquisitionPromoCodeService();
    _PromoLogRepository = serviceProvider.GetAcquisitionPromoCodeLogRepository();
    _ReferralLogRepository = serviceProvider.GetReferralCodeLogRepository();
    _planTagRepository = serviceProvider.GetPlanTagRepository();
    _poolRepository = serviceProvider.GetPromoCodePoolRepository();
}

        /// <summary>
        /// Validates and saves a new SIM order and returns its view. A repeated request that
        /// matches an order already saved for the client returns that order instead of creating
        /// another. Any failed check throws a KSAException before the order row is written.
        /// </summary>
        public override async Task<SimOrderView> CreateOrder(CreateDeliveryOrderModel order, int? clientId, ServiceLanguage language)
        {
            // Logs the whole request body, including customer details, as JSON.
            _logger.LogInformation("Create order request from frontend: {ord}", JsonSerializer.Serialize(order));

            int? clientAddressId = null;
            // A client id is required because the address, the order and the contract are all tied
            // to it.
            if (clientId == null)
            {
                throw new KSAException(KSAExceptionCode.Client.ClientNotFound);
            }

            var client = await _clientRepository.Find(clientId.Value);

            // Returning early here means a repeated submission never creates a second order or
            // reserves a second eSIM.
            var existingOrder = await _orderRepository.GetExistingSIMOrder(clientId.Value, order);
            if (existingOrder != null)
            {
                return new SimOrderView(existingOrder, new RequestCustomer(order.Customer, client));
            }

            var primaryPlan = await _primaryPlanRepository.Find(order.PrimaryPlanId);
            if (primaryPlan == null)
            {
                throw new KSAException(KSAExceptionCode.Plan.PlanNotFound);
            }

            // A secondary plan is optional. When one is given, it and the primary plan must both
            // carry an assigned tag, and the two tag ids must be equal.
            if (order.SecondaryPlanId != null)
            {
                var secondaryPlan = await _secondaryPlanPlanRepository.Find(order.SecondaryPlanId.Value);
                if (secondaryPlan == null)
                {
                    throw new KSAException(KSAExceptionCode.Plan.PlanNotFound);
                }

                var _assignedPrimaryPlanTag = await _planTagRepository.GetAssignedPrimaryPlanTag(primaryPlan.Id);
                var _assignedSecondaryPlanTag = await _planTagRepository.GetAssignedSecondaryPlanTag(secondaryPlan.Id);
                if (_assignedPrimaryPlanTag == null || _assignedSecondaryPlanTag == null || (_assignedPrimaryPlanTag.TagId != _assignedSecondaryPlanTag.TagId))
                {
                    throw new KSAException(KSAExceptionCode.Plan.PlanPackageNotMatch);
                }
            }
            // A mismatch means a physical SIM was asked for on an eSIM plan, or an eSIM on a plan
            // without eSIM.
            if ((order.SimType == Entities.Enums.SimType.pSIM && primaryPlan.HasESim) ||
               (order.SimType == Entities.Enums.SimType.eSIM && primaryPlan.HasESim == false))
            {
                // The mismatch is rejected only for plans that are for new users and are not zero
                // packages. For example, a pSIM request on an eSIM plan with IsNewUserPlan true
                // and IsZeroPackage true passes.
                if (primaryPlan.IsNewUserPlan && !primaryPlan.IsZeroPackage)
                {
                    throw new KSAException(KSAExceptionCode.Plan.SIMTypeMisMatch);
                }
            }

            // A missing list counts as zero. For example, 3 extra SIMs on a plan whose SimCount is
            // 2 throws.
            if ((order.ExtraDataSims?.Count() ?? 0) > primaryPlan.SimCount)
            {
                throw new KSAException(KSAExceptionCode.Order.NoOfSimsNotValid);
            }

            // Only home delivery stores a new address, and only when customer details are present.
            // Otherwise clientAddressId stays null on the order.
            if (order.DeliveryType == PickupType.HomeDelivery)
            {
                if (order.Customer != null)
                {
                    var newAddress = await _clientAddressRepository.Add(new ClientAddress(clientId.Value, order));
                    clientAddressId = newAddress?.Id;
                    _logger.LogTrace("Client address was created, id: {id}", newAddress?.Id);
                }
            }
            else
            {
                // For pickup or no delivery, a guest client with no phone number takes the order's
                // MSISDN as its phone number. CompleteOrder later sends its SMS to this number.
                if (client.IsGuestClient() && string.IsNullOrEmpty(client.PhoneNumber))
                {
                    client.PhoneNumber = order.MSISDN;
                    await _clientRepository.Update(client);
                }
            }

            if(order.SimType == SimType.eSIM)
            {
                // Reserves an eSIM profile using the client's IsNewPool flag and stores its ICCID
                // on the request before the order entity is built from it.
                var response = await _pickEsimService.PickEsim(new PickESIMBody { ProfileType = 1 }, client.IsNewPool.Value);
                order.ICCID = response.PickESimResponseBody.ICCID;
                _logger.LogTrace("ICCID from pick eSIM for otoOrder: {iccid}", response.PickESimResponseBody.ICCID);
            }

            // A GeneratedOtoOrderId supplied by the caller is kept. A random id is drawn only when
            // none is supplied.
            var otoOrderId = order.GeneratedOtoOrderId ?? await _rng.RandomId();
            // A product SKU is looked up only when something is delivered. No-delivery orders get
            // an empty item name.
            var itemName = order.DeliveryType != PickupType.NoDelivery ? await _deliveryService.GetProductSku(order.ItemToBeDeliveredName) : string.Empty;
            // The extra-SIM count is recorded here, before the free-SIM loop below removes entries
            // from order.ExtraDataSims.
            var otoOrder = new OtoOrder(otoOrderId, itemName, clientAddressId, clientId.Value, order, GetOrderType(order), order?.ExtraDataSims?.Count ?? 0);

            // With a code, the order is saved only after the code passes its checks, so a rejected
            // code leaves no order row behind.
            if (!string.IsNullOrEmpty(order.Code))
            {
                // Codes that start with the referral prefix go to the referral branch. All other
                // codes are treated as acquisition promo codes.
                if (!order.Code.StartsWith(General.ReferralCodePrefix))
                {
                    //find the promo code
                    var promoCode = await _poolRepository.GetByCode(order.Code);

                    // code exist, validate it
                    if (promoCode != null)
                    {
                        // check the status
                        var existingLog = await _PromoLogRepository.GetLastLog(order.Code, clientId.Value, order.MSISDN);

                        // Only a last log whose status is Used blocks the code. Other statuses let
                        // the order continue.
                        if (existingLog != null && existingLog.Status == AcquisitionPromoCodeStatus.Used)
                        {
                            throw new KSAException(KSAExceptionCode.AcquisitionPromoCode.PromoCodeUsedBefore);
                        }
                    }
                    else 
                    {
                        // check in the old system
                        var oldpromoCode = await _PromoLogRepository.GetLastLogByPromoCodeAndStatus(order.Code, (int)AcquisitionPromoCodeStatus.Used);

                        // When the code is not in the pool, any Used log for it under any client
                        // blocks it.
                        if (oldpromoCode != null)
                        {
                            throw new KSAException(KSAExceptionCode.AcquisitionPromoCode.PromoCodeUsedBefore);
                        }
                    }

                    // The order needs an earlier log for this MSISDN, this plan's offering id and
                    // this code. Its price and discount are copied into a new log row with status
                    // Used, tied to the saved order.
                    var existingPromoCodeLog = await _PromoLogRepository.Get(order.MSISDN, primaryPlan.OfferingId, order.Code);
                    if (existingPromoCodeLog == null)
                    {
                        throw new KSAException(KSAExceptionCode.AcquisitionPromoCode.PromoCodeNotFound);
                    }
                    otoOrder = await _orderRepository.Add(otoOrder);
                    await _PromoLogRepository.Add(new ()
                    {
                        AddedDate = DateTime.UtcNow, 
                        ModifiedDate = DateTime.UtcNow, 
                        ClientId = existingPromoCodeLog.ClientId,
                        Msisdn = existingPromoCodeLog.Msisdn,
                        PromoCode = existingPromoCodeLog.PromoCode, 
                        OfferId = existingPromoCodeLog.OfferId,
                        Price = existingPromoCodeLog.Price,
                        DiscountAmount = existingPromoCodeLog.DiscountAmount,
                        Status = AcquisitionPromoCodeStatus.Used,
                        Validity = existingPromoCodeLog.Validity,
                        OrderId = otoOrder.Id
                     });

                    // mark the code as used
                    if (promoCode != null) 
                    {
                        // Only codes found in the pool have a usage counter to raise.
                        await _poolRepository.IncrementUsageCount(promoCode.Id);
                    }

                }
                else
                {
                    // A referral code needs an earlier log for this MSISDN, offering id and code.
                    // It is copied into a Used row linked to the order, and a missing log throws.
                    var referrlLog = await _ReferralLogRepository.Get(order.MSISDN, primaryPlan.OfferingId, order.Code);
                    if (referrlLog != null)
                    {
                        otoOrder = await _orderRepository.Add(otoOrder);

                        await _ReferralLogRepository.Add(new()
                        {
                            AddedDate = DateTime.UtcNow,
                            ClientId = referrlLog.ClientId,
                            Msisdn = referrlLog.Msisdn,
                            RefferalCode = referrlLog.RefferalCode,
                            OfferId = referrlLog.OfferId,
                            ReferredPrice = referrlLog.ReferredPrice,
                            ReferredDiscountAmount = referrlLog.ReferredDiscountAmount,
                            Status = ReferralCodeStatus.Used,
                            ReferredClientId = referrlLog.ReferredClientId,
                            ReferredClientMsisdn = referrlLog.ReferredClientMsisdn,
                            BonusBalance = referrlLog.BonusBalance,
                            OrderId = otoOrder.Id
                        });
                    }
                    else
                    {
                        throw new KSAException(KSAExceptionCode.ReferralCode.ReferralCodeNotFound);
                    }
                }
            }
            else 
            {
                // The result of Add is kept because its Id is used for the links made below.
                otoOrder = await _orderRepository.Add(otoOrder);
            }
            _logger.LogInformation("OtoOrder entity created: {orddb}", otoOrder?.Id);
                _logger.LogInformation("Added otoOrder to db: {order}", JsonSerializer.Serialize(otoOrder));
            // Hybrid plans create no extra-SIM sub-orders here, even when extra SIMs were
            // requested.
            if (order.ExtraDataSims != null && order.ExtraDataSims.Any() && !primaryPlan.IsHybrid)
            {
                // Free SIMs are taken from the front of the list at price zero, and each is
                // removed as it is used. Example: 3 extra SIMs with FreeSimCount 1 gives one free
                // sub-order, then 2 left in the list. The outer loop ends because i reaches the
                // shortened count. FreeSimCount is lowered on the loaded plan object.
                for (int i = 0; i < order.ExtraDataSims.Count; i++)
                {
                    while (primaryPlan.FreeSimCount > 0 && order.ExtraDataSims.Count() > 0)
                    {
                        await AddNewExtraSimOtoOrder(order.ExtraDataSims[i], otoOrder.Id, decimal.Zero);
                        order.ExtraDataSims.RemoveAt(i);
                        primaryPlan.FreeSimCount--;
                    }
                    ;
                }

                // Whatever is left after the free allowance is charged at the plan's
                // ExtraSimPrice.
                foreach (var request in order.ExtraDataSims)
                {
                    await AddNewExtraSimOtoOrder(request, otoOrder.Id, primaryPlan.ExtraSimPrice);
                }
            }

            // For a number-portability order, the client's latest portability record, if there is
            // one, is pointed at this order.
            if (order.IsMNP)
            {
                var pendingRecord = await _portabilityRepository.GetLatestOrder(clientId.Value);
                if (pendingRecord != null)
                {
                    pendingRecord.AssociatedOrderId = otoOrder.Id;
                    await _portabilityRepository.Update(pendingRecord);
                }
            }

            // Delivery details are saved only for home delivery and only when the request carries
            // them.
            if (order.Details != null && order.DeliveryType == PickupType.HomeDelivery)
            {
                await _deliveryDetailsRepository.Add(new DeliveryOrderDetails(otoOrder.Id, order));
            }

            // The given contract is reused only when it exists and belongs to this client.
            // Otherwise a new one is formed from the order's plans, number tier and MSISDN, then
            // loaded again by its id.
            var eContract = await _eContractRepository.Find(order.EContractId);
            if (eContract == null || eContract.ClientId != clientId.Value)
            {
                _logger.LogInformation($"Econtract was null for order: {otoOrder.Id}, Re-Creating a new contract..");
                var createdContract = await _contractService.FormEContract(clientId.Value, language, new FormEContractRequest { SelectedPlanId = otoOrder.SelectedPlanId.GetValueOrDefault(), SecondaryPlanId = otoOrder.SecondaryPlanId.GetValueOrDefault(), SelectedNumberCategory = otoOrder.NumberTier, SelectedMsisdn = otoOrder.MSISDN.ToSaudiNationalNumber() });
                eContract = await _eContractRepository.Find(createdContract.Id);
                _logger.LogInformation($"Econtract was Re-Created for order: {otoOrder.Id}, with contract Id: {eContract?.Id}");
            }

            _logger.LogInformation("Econtract created: {cntr}", eContract?.Id);

            if (eContract == null)
            {
                throw new KSAException(KSAExceptionCode.EContract.EContractNotFound);
            }
            // The contract is linked to the order, and the order takes its number tier from the
            // contract. The order is saved again so both sides agree.
            eContract.AssociatedOrderId = otoOrder.Id;
            await _eContractRepository.Update(eContract);
            otoOrder.NumberTier = eContract.SelectedNumberCategory;
            await _orderRepository.Update(otoOrder);
            _logger.LogTrace("Order was associated to contract.");

            var nationality = await _nationalityService.Get(client.Nationality);

           // The contact is synced with CommunicationEmail when it is not blank, and with the
           // account email otherwise.
           await _mailChimpService.OrderSimAddOrUpdateAsync(new SimOrderData
            {
                Email = !string.IsNullOrWhiteSpace(client.CommunicationEmail) ? client.CommunicationEmail : client.Email,
                ContactNumber = client.PhoneNumber,
                Nationality = nationality?.NameEN,
                Address = order?.Customer?.City,
                BookedNumber = order.MSISDN,
            });

            // Multi-SIM plans leave the client's payment type unchanged. Otherwise the client
            // becomes postpaid only for a postpaid plan that is not hybrid. Any other plan,
            // including a hybrid postpaid one, makes the client prepaid.
            if (primaryPlan != null && !primaryPlan.IsMultiSimPlan)
            {
                if (primaryPlan.PaymentType == PaymentType.Postpaid && !primaryPlan.IsHybrid)
                {
                    client.PaymentType = PaymentType.Postpaid;
                }
                else
                {
                    client.PaymentType = PaymentType.Prepaid;
                }

                await _clientRepository.Update(client);
            }
            _logger.LogInformation("Completed create order: {order}", JsonSerializer.Serialize(otoOrder));


            // The view is built from the final saved order and the request's customer data.
            return new SimOrderView(otoOrder, new RequestCustomer(order.Customer, client));
        }

        /// <summary>
        /// Orders flagged IsMNP are typed MNP. All others are typed NewLine.
        /// </summary>
        private OrderType GetOrderType(CreateDeliveryOrderModel request)
        {
            if (request.IsMNP)
            {
                return OrderType.MNP;
            }

            return OrderType.NewLine;
        }

        /// <summary>
        /// Saves one extra-SIM sub-order under the parent order with the given price and its own
        /// random external id. An eSIM entry also reserves a profile from the new pool. The method
        /// returns the object it built, not the one returned by Add.
        /// </summary>
        private async Task<ExtraSimOtoOrder> AddNewExtraSimOtoOrder(ExtraDataSimRequest request, int otoOrderId, decimal price)
        {
            var extraSimOrder = new ExtraSimOtoOrder
            {
                OtoOrderId = otoOrderId,
                ExternalOrderId = await _rng.RandomId(),
                SimType = request.SimType,
                Price = price,
                AddedDate = DateTime.UtcNow,
                Msisdn = request.MSISDN
            };
            if (request.SimType == SimType.eSIM)
            {
                var response = await _pickEsimService.PickEsim(new PickESIMBody { ProfileType = 1 }, true);
                extraSimOrder.ICCID = response.PickESimResponseBody.ICCID;
            }

            var extraOtoOrder = await _extraSimOtoOrderService.Add(extraSimOrder);
            _logger.LogInformation("ExtraSimOtoOrder entity created: {extraSimId}", extraOtoOrder?.Id);
            return extraSimOrder;
        }

        /// <summary>
        /// Runs after payment is confirmed. Client updates go through the given unit of work, which
        /// is committed inside each branch before any SMS is sent.
        /// </summary>
        public override async Task CompleteOrder(ConfirmPaymentRequest request, int clientId, Payment paymentRecord, UnitOfWork uow, FullOrderDTO order, PaymentDetailsDTO paymentDetails, ServiceLanguage language)
        {
            var client = await uow.ClientRepository.Find(clientId);
            // The SMS at the end goes to the client's phone number in Saudi national format.
            var phoneNumber = client.PhoneNumber.ToSaudiNationalNumber();

            _logger.LogTrace("Will complete order of client {client} for number {number}", client?.Id, phoneNumber);

            // The payment status is marked Completed before the order is checked for delivery or
            // eSIM handling.
            await _orderRepository.UpdateOrderPaymentStatus(paymentRecord.AssociatedOrderId, DeliveryPaymentStatus.Completed);

            _logger.LogTrace("Update Order Payment Status with Completed for {number}", paymentRecord.AssociatedOrderId);

            IEnumerable<ExtraSimOtoOrder> extraSIMs = await _extraSimOtoOrderService.FindByOtoOrderId(order.Base.Id);
            string message = null;
            var primaryPlan = await _primaryPlanRepository.Find(order.Base.SelectedPlanId.Value);

            // The delivery path applies when the main SIM is physical or when any extra SIM is
            // physical. Only orders made entirely of eSIMs take the direct completion branch.
            if (order.Base.SimType == SimType.pSIM || extraSIMs != null && extraSIMs.Any(x => x?.SimType == SimType.pSIM))
            {
                Store store = null;
                PlaceDeliveryOrderRequest placeDeliveryOrderRequest = null;
                // Only home delivery and service-center pickup build a delivery request. Any other
                // pickup type leaves it null.
                if (order.Base.DeliveryType == PickupType.HomeDelivery)
                {
                    var address = order.Base.ClientAddressId.HasValue ? await _clientAddressRepository.Find(order.Base.ClientAddressId.Value) : null;
                    // The address is loaded only when the order stores one. Home delivery also
                    // reports an Adjust purchase event with the paid amount.
                    placeDeliveryOrderRequest = GetPlaceDeliveryOrderRequest(paymentRecord.Id, paymentDetails.Amount, order, clientAddress: address);
                    await _adjustService.SubmitEvent(new AdjustEventParameters(AdjustEvent.Purchase, primaryPlan.PaymentType, primaryPlan.IsHybrid, client.Id, order.Base.Id, isESIM: order.Base.SimType == SimType.eSIM, order.Base.MSISDN, (float)paymentDetails.Amount));
                    message = language == ServiceLanguage.EN ? $"Your order {order.Base.OtoOrderId} has been successfully placed you. Expect your SIM to be delivered shortly" : $"تم انشاء  طلبك رقم {order.Base.OtoOrderId} بنجاح، وسوف تستلم الشريحة الخاصة بك قريباً.";
                }
                else if (order.Base.DeliveryType == PickupType.ServiceCenters)
                {
                    // For service-center pickup, the store supplies the customer data and the
                    // pickup location code in the delivery request.
                    store = await _storeRepository.Find(order.Base.StoreId.Value);
                    placeDeliveryOrderRequest = GetPlaceDeliveryOrderRequest(paymentRecord.Id, paymentDetails.Amount, order, store: store);
                    message = language == ServiceLanguage.EN ? $"Your order {order.Base.OtoOrderId} has been successfully placed. Please proceed to the store that you have selected to pick up your SIM." : $"تم انشاء طلبك رقم {order.Base.OtoOrderId} بنجاح، انتقل إلى المتجر الذي اخترته لإستلام شريحتك.";
                }

                // The delivery order covers the main order and all its extra SIMs. The client is
                // set to HasOrder and the work is committed before the email job is queued.
                if (placeDeliveryOrderRequest != null)
                {
                    await _deliveryService.PlaceDeliveryOrder(placeDeliveryOrderRequest, order.Base, extraSIMs);
                    _logger.LogTrace("Delivery request was formed");

                    await uow.ClientRepository.UpdateStatus(clientId, ClientStatus.HasOrder);
                    _logger.LogTrace("Client status updated to: {status}", client?.Status);
                    uow.Commit();
                    // Hangfire serializes this call and its arguments, so SendEmail later runs
                    // with copies of the order, client and store, not with the live unit of work.
                    BackgroundJob.Enqueue(() => SendEmail(order.Base, language, client, store));
                }
                else if (order.Base.Type == OrderType.NewLine)
                {
                    await uow.ClientRepository.UpdateStatus(clientId, ClientStatus.Completed);
                    _logger.LogTrace("Client status updated to: {status}", client?.Status);
                    uow.Commit();

                    await _adjustService.SubmitEvent(new AdjustEventParameters(AdjustEvent.Complete, primaryPlan.PaymentType, primaryPlan.IsHybrid, client.Id, order.Base.Id, isESIM: order.Base.SimType == SimType.eSIM, order.Base.MSISDN, (float)paymentDetails.Amount));
                }
            }
            else
            {
                _logger.LogTrace("Complete eSIM order: {orderId}", order?.Base.Id);
                // An all-eSIM order needs no delivery. It is completed and the client marked
                // Completed in the same unit of work, and Adjust events are sent only after the
                // commit.
                await uow.OrderRepository.CompleteOrder(order.Base);
                await uow.ClientRepository.UpdateStatus(order.Base.ClientId, ClientStatus.Completed);
                _logger.LogTrace("Client status updated to: {status}", client?.Status);
                uow.Commit();

                if (order.Base.Type == OrderType.NewLine)
                {
                    await _adjustService.SubmitEvent(new AdjustEventParameters(AdjustEvent.Complete, primaryPlan.PaymentType, primaryPlan.IsHybrid, paymentRecord.ClientId, order.Base.Id, isESIM: true, order.Base.MSISDN, (float)paymentRecord.Amount));
                }
                else if (order.Base.Type == OrderType.MNP)
                {
                    await _adjustService.SubmitEvent(new AdjustEventParameters(AdjustEvent.MNPPorting, primaryPlan.PaymentType, primaryPlan.IsHybrid, paymentRecord.ClientId, order.Base.Id, isESIM: true, order.Base.MSISDN, (float)paymentRecord.Amount));
                }

                message = language == ServiceLanguage.EN ? $"Your order {order.Base.OtoOrderId} has been successfully placed. Please download and check the app for eSIM configuration and installation instructions." : $"تم انشاء طلبك رقم {order.Base.OtoOrderId} بنجاح، يرجى تنزيل التطبيق والتحقق منه للحصول على إرشادات الاعدادات والتركيب الخاصة بالشريحة الإلكترونية.";
            }

            // The SMS is sent only when a branch set a message and SMS sending is enabled. A
            // physical-SIM order with no delivery request sets none.
            if (!string.IsNullOrEmpty(message) && General.SMSSendingEnable)
            {
                await _smsService.Send(phoneNumber, message);
            }
        }

        /// <summary>
        /// Runs as a Hangfire background job, which is why it is public. It builds the order
        /// summary from the plan, the commitment and the extra-SIM count, and emails it in the
        /// client's language.
        /// </summary>
        public async Task SendEmail(OtoOrder order, ServiceLanguage language, Client client, Store store)
        {
            try
            {
                var primaryPlan = await _primaryPlanRepository.Find(order.SelectedPlanId.Value);
                _logger.LogTrace("Primary plan received for email: {primaryPlan}", primaryPlan.Id);
                // The summary is asked for with IsMNP fixed to false, and with commitment id 0
                // when the client has no commitment for this MSISDN.
                var commitmentDetails = await _commitmentService.GetCommitmentByMsisdnAndClientId(order.MSISDN, order.ClientId, language, order.OtoOrderId);
                var orderSummary = await _utilityHuaweiService.OrderSummary(new CalOneOffFeeRequest
                {
                    PhoneNumber = order.MSISDN,
                    PrimaryOfferingId = primaryPlan.OfferingId,
                    IsMNP = false,
                    ExtraSimCount = order.ExtraSimCount,
                    CommitmentId = commitmentDetails?.Id ?? 0
                }, language, client.Id);
                _logger.LogTrace("Order summary received for email");
                var emailModel = new SIMOrderSummaryEmailData(order, orderSummary, client, store, language);
                await _simOrderSummaryEmailStrategy.Send(language, emailModel);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error when sending sim order email");
                // Rethrowing after logging makes the background job fail, so Hangfire records the
                // error and does not mark the job as done.
                throw;
            }
        }

        /// <summary>
        /// Passes when the client has no SIM orders. Throws when those orders have more than 10
        /// ongoing or completed payments, or when any order maps to Completed or
        /// WaitingForProcessing.
        /// </summary>
        private async Task CheckIfHasOngoingSIMOrder(int clientId)
        {
            var clientOngoingOrders = await _orderRepository.GetClientSimOrders(clientId);
            if (!clientOngoingOrders.Any())
            {
                return;
            }

            var orderIds = clientOngoingOrders.Select(o => o.OtoOrderId);
            _logger.LogTrace("Ongoing orders: {oIds}", string.Join(",", orderIds));
            var payments = await _paymentRepository.GetOngoingOrCompleted(orderIds);

            _logger.LogTrace("Ongoing Payments: {pIds}", string.Join(",", payments.Select(p => p.Id)));

            if (payments.Any() && payments != null && payments.Count() > 10)
            {
                throw new KSAException(KSAExceptionCode.Order.YouHaveReachedTheMaximumAllowedSIM);
            }

            var isPaidOrders = clientOngoingOrders.Where(x => x.Status.MapOtoStatus() == OrderStatus.Completed ||
                                                         x.Status.MapOtoStatus() == OrderStatus.WaitingForProcessing);

            if (isPaidOrders.Any())
            {
                throw new KSAException(KSAExceptionCode.Order.OneSimOrderPerAccount);
            }
        }

        /// <summary>
        /// Builds the delivery request. Customer data comes from the client address when one is
        /// given and from the store otherwise. The paid amount is sent as a single item, and the
        /// pickup location code is null without a store.
        /// </summary>
        private PlaceDeliveryOrderRequest GetPlaceDeliveryOrderRequest(int paymentId, decimal priceSar, FullOrderDTO order, ClientAddress clientAddress = null, Store store = null)
        {
            var request = new PlaceDeliveryOrderRequest
            {
                PaymentId = paymentId,
                ShippingNotes = order.Details?.ShippingNotes,
                DeliverySlotFrom = order.Details?.DeliverySlotFrom,
                DeliverySlotTo = order.Details?.DeliverySlotTo,
                ClientId = order.Base.ClientId,
                AssociatedOrderId = order.Base.OtoOrderId,
                Customer = clientAddress != null ? OTOCustomer.FromClientAddress(clientAddress) : OTOCustomer.FromStore(store),
                BoughtItem = new PurchasedItem(priceSar, DEF_PURCHASE_ITEMS_COUNT),
                PickUpLocationCode = store?.PickupLocationCode
            };

            return request;
        }
    }
}

/*
 * Creates and completes SIM replacement orders in two phases. CreateOrder validates the client and
 * plan, rejects numbers that already have an extra-SIM order, and optionally saves a new shipping
 * address. For eSIM it picks an ICCID, then saves an OtoOrder whose plan may be swapped on an
 * eSIM-to-physical move, stores delivery details and pushes contact data to MailChimp.
 * CompleteOrder runs after payment: it marks payment completed, then either places a delivery or
 * pickup request and queues a summary email for physical SIMs, or completes the order directly for
 * eSIM. A localized SMS follows when a message was built and sending is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Hangfire;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.MailChimpModel;
using TorroRex.Entities.API.Models.OrderSummaryModels;
using TorroRex.Entities.API.Models.OTOModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.OTOModels.RequestModels;
using TorroRex.Entities.API.Models.PaymentModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.InventoryServices;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Strategies.Email;

namespace TorroRex.Services.Services.Orders
{
    public class SimReplacementOrderCreator : BaseOrderCreator<CreateSimReplacmentModel, SimOrderView>
    {
        /// <summary>
        /// Every delivery request lists a single purchased item priced at the whole paid amount.
        /// </summary>
        private const int DEF_PURCHASE_ITEMS_COUNT = 1;
        private readonly IStoreRepository _storeRepository;
        private readonly ISmsService _smsService;
        private readonly IClientAddressRepository _clientAddressRepository;
        private readonly ILogger<ExtraSimOrderCreator> _logger;
        private readonly IUtilityHuaweiService _utilityHuaweiService;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly IPickEsimService _pickEsimService;
        private readonly IExtraSimOtoOrderRepository _extraSimOtoOrderRepository;
        private readonly IOtoOrderRepository _otoOrderRepository;
        private readonly IMailChimpService _mailChimpService;
        private readonly INationalityService _nationalityService;
        private readonly IClientService _clientService;
        private readonly IEmailSendingStrategy<SIMOrderSummaryEmailData> _simOrderSummaryEmailStrategy;
        private readonly IPlanReplacementRepository _planReplacementRepository;
        /// <summary>
        /// The full primary-plan list is cached under this key in the shared IMemoryCache, so any
        /// code using the same cache and key reads the same entry.
        /// </summary>
        private const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";

        public SimReplacementOrderCreator(IServiceProvider serviceProvider, IMemoryCache memoryCache)
            : base(serviceProvider, memoryCache)
        {
            _clientAddressRepository = serviceProvider.GetClientAddressRepository();
            _smsService = serviceProvider.GetSmsService();
            _logger = serviceProvider.GetRequiredService<ILogger<ExtraSimOrderCreator>>();
            _storeRepository = serviceProvider.GetStoreRepository();
            _simOrderSummaryEmailStrategy = serviceProvider.GetSIMOrderSummaryEmailStrategy();
            _utilityHuaweiService = serviceProvider.GetUtilityHuaweiService();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _pickEsimService = serviceProvider.GetPickEsimService();
            _extraSimOtoOrderRepository = serviceProvider.GetExtraSimOtoOrderRepository();
            _mailChimpService = serviceProvider.GetMailChimpService();
            _nationalityService = serviceProvider.GetNationalityService();
            _clientService = serviceProvider.GetClientService();
            _otoOrderRepository = serviceProvider.GetOtoOrderRepository();
            _planReplacementRepository = serviceProvider.GetPlanReplacementRepository();
        }

        public override async Task<SimOrderView> CreateOrder(CreateSimReplacmentModel order, int? clientId, ServiceLanguage language)
        {
            // ValidateClient may return a different id than the one passed; later steps read
            // clientId.Value without a null check.
            clientId = await _clientService.ValidateClient(clientId, order.MSISDN);
            int? clientAddressId = null;

            // The MSISDN is looked up without its country code, and any existing extra-SIM order
            // for that number blocks the replacement.
            if (await _extraSimOtoOrderRepository.Get(order.MSISDN.RemoveCountryCode()) != null)
            {
                throw new KSAException(KSAExceptionCode.Order.ExistingOrder);
            }

            // The plan is checked before anything is written, so a bad PrimaryPlanId leaves no
            // address or order behind.
            var primaryPlan = await _primaryPlanRepository.Find(order.PrimaryPlanId);
            if (primaryPlan == null)
                throw new KSAException(KSAExceptionCode.Plan.PrimaryPlanNotFound);

            _logger.LogInformation("Create sim replacement order request from frontend: {ord}",
                JsonSerializer.Serialize(order));

            // An address is stored only for home delivery with customer data; existing shipping
            // addresses go through ResetShippingAddress before the new one is added.
            if (order.DeliveryType == PickupType.Delivery && order.Customer != null)
            {
                var addresses = await _clientAddressRepository.GetShippingAddresses(clientId.Value);
                await _clientAddressRepository.ResetShippingAddress(addresses);
                var clientAddress = await _clientAddressRepository.Add(new ClientAddress(clientId.Value, order));
                // Stays null for pickup or voucher orders, and the OtoOrder is then saved without
                // an address.
                clientAddressId = clientAddress?.Id;

                _logger.LogTrace("Client address was created, id: {id}", clientAddress?.Id);
            }

            if (order.SimType == SimType.eSIM)
            {
                // For eSIM the request's ICCID is overwritten with the picked profile before the
                // OtoOrder is built, so the saved order carries the picked ICCID.
                var pickEsim = await _pickEsimService.PickEsim(new PickESIMBody() { ProfileType = 1 }, true);
                order.ICCID = pickEsim.PickESimResponseBody.ICCID;
                _logger.LogTrace("ICCID from pick eSIM for otoOrder: {iccid}", pickEsim.PickESimResponseBody.ICCID);
            }

            // Voucher-code orders have nothing to ship, so they get an empty SKU instead of a
            // delivery-service lookup.
            var productSku = order.DeliveryType != PickupType.VoucherCode
                ? await _deliveryService.GetProductSku(order.ItemToBeDeliveredName)
                : string.Empty;

            var otoOrder = new OtoOrder(await _rng.RandomId(), productSku, clientAddressId, clientId.Value, order,
                OrderType.SimReplacement);

            var clientMssisdn = await _clientMssisdnRepository.Get(clientId.Value);
            // The old SIM type comes from the client's current MSISDN record and is compared with
            // the new order's SIM type in GetPrimaryOffering.
            otoOrder.SelectedPlanId = await GetPrimaryOffering(clientMssisdn.SimType.Value, otoOrder);

            otoOrder = await _orderRepository.Add(otoOrder);
            _logger.LogInformation("Added otoOrder to db with type SimReplacement order: {order}",
                JsonSerializer.Serialize(otoOrder));

            // Delivery details are stored only when the request includes them and the order is a
            // home delivery.
            if (order.Details != null && order.DeliveryType == PickupType.Delivery)
                await _deliveryDetailsRepository.Add(new DeliveryOrderDetails(otoOrder.Id, order));

            var client = await _clientRepository.Find(clientId.Value);

            var nationality = await _nationalityService.Get(client.Nationality);

            // MailChimp gets the communication email when it is non-blank and the account email
            // otherwise; Nationality is null when no nationality record is found.
            await _mailChimpService.OrderSimAddOrUpdateAsync(new SimOrderData()
            {
                Email = !string.IsNullOrWhiteSpace(client.CommunicationEmail)
                    ? client.CommunicationEmail
                    : client.Email,
                ContactNumber = client.PhoneNumber,
                Nationality = nationality?.NameEN,
                Address = order?.Customer?.City,
                BookedNumber = order.MSISDN
            });

            _logger.LogInformation("Completed create sim replacement order: {order}",
                JsonSerializer.Serialize(otoOrder));

            return new SimOrderView(otoOrder, new RequestCustomer(order.Customer, client));
        }

        /// <summary>
        /// returns new primary offering id based on plan replace: Esim to Sim transfer
        /// </summary>
        private async Task<int> GetPrimaryOffering(SimType oldSimType, OtoOrder otoOrder)
        {
            _logger.LogTrace("Get new primary offering ", JsonSerializer.Serialize(otoOrder));
            // The current plan is loaded from the id already set on otoOrder, and its OfferingId
            // is the key for any replacement lookup.
            var plan = await _primaryPlanRepository.GetById(otoOrder.SelectedPlanId.Value);
            _logger.LogTrace("Old Plan {plan}", plan.OfferingId);
            // Only a move from eSIM to physical SIM changes the plan; every other combination
            // keeps the selected plan id unchanged.
            if (oldSimType == SimType.eSIM && otoOrder.SimType == SimType.Physical)
            {
                var planReplacement = await _planReplacementRepository.GetByOldOfferingId(plan.OfferingId);
                if (planReplacement == null)
                    throw new KSAException(KSAExceptionCode.Plan.PrimaryPlanNotFound);
                _logger.LogTrace("Plan replacement offering id = {id}", planReplacement.NewOfferingId);
                // The new offering id is mapped back to a plan id through the cached plan list,
                // for example old offering X, replacement row X to Y, and the cached plan whose
                // OfferingId is Y supplies the returned Id.
                return (await GetCachedPrimaryPlans()).Where(p => p.OfferingId == planReplacement.NewOfferingId)
                    .FirstOrDefault().Id;
            }

            return otoOrder.SelectedPlanId.Value;
        }

        /// <summary>
        /// Overrides the base completion: only the eSIM branch calls CompleteOrder on the order
        /// repository, while the physical branch hands the order to the delivery service.
        /// </summary>
        public override async Task CompleteOrder(ConfirmPaymentRequest request, int clientId, Payment paymentRecord,
            UnitOfWork uow, FullOrderDTO order, PaymentDetailsDTO paymentDetails, ServiceLanguage language)
        {
            Store store;
            var client = await uow.ClientRepository.Find(clientId);
            // The client's phone is converted to the Saudi national format and used later as the
            // SMS recipient.
            var phoneNumber = client!.PhoneNumber.ToSaudiNationalNumber();

            _logger.LogTrace("Will complete order of client {client} for number {number}", client?.Id, phoneNumber);

            // Payment status is set to Completed before branching, so this happens for both SIM
            // types and for any delivery type.
            await _orderRepository.UpdateOrderPaymentStatus(paymentRecord.AssociatedOrderId,
                DeliveryPaymentStatus.Completed);
            _logger.LogTrace("Update Order Payment Status with Completed for {orderId}", paymentRecord.AssociatedOrderId);

            string message = null;

            if (order.Base.SimType == SimType.Physical)
            {
                store = null;
                PlaceDeliveryOrderRequest placeDeliveryOrderRequest = null;
                await _primaryPlanRepository.Find(order.Base.SelectedPlanId.Value);

                if (order.Base.DeliveryType == PickupType.Delivery)
                {
                    // The address is loaded only when the order has a ClientAddressId; a null
                    // address with no store makes GetPlaceDeliveryOrderRequest throw
                    // InvalidOrderAddress.
                    var clientAddress = order.Base.ClientAddressId.HasValue
                        ? await _clientAddressRepository.Find(order.Base.ClientAddressId.Value)
                        : null;

                    placeDeliveryOrderRequest =
                        GetPlaceDeliveryOrderRequest(paymentRecord.Id, paymentDetails.Amount, order, clientAddress);

                    message = language == ServiceLanguage.English
                        ? "Your order " + order.Base.OtoOrderId +
                          " has been successfully placed you. Expect your SIM to be delivered shortly"
                        : "تم انشاء  طلبك رقم " + order.Base.OtoOrderId + " بنجاح، وسوف تستلم الشريحة الخاصة بك قريباً.";
                }
                else if (order.Base.DeliveryType == PickupType.Pickup)
                {
                    // Pickup orders must carry a StoreId, and the store supplies both the customer
                    // data and the pickup location code.
                    store = await _storeRepository.Find(order.Base.StoreId.Value);
                    placeDeliveryOrderRequest =
                        GetPlaceDeliveryOrderRequest(paymentRecord.Id, paymentDetails.Amount, order, null, store);

                    message = language == ServiceLanguage.English
                        ? "Your order " + order.Base.OtoOrderId +
                          " has been successfully placed. Please proceed to the store that you have selected to pick up your SIM."
                        : "تم انشاء طلبك رقم " + order.Base.OtoOrderId + " بنجاح، انتقل إلى المتجر الذي اخترته لإستلام شريحتك.";
                }

                // The request stays null when the delivery type is neither Delivery nor Pickup, so
                // no delivery is placed, no email is queued, and no message is set, which also
                // skips the SMS.
                if (placeDeliveryOrderRequest != null)
                {
                    await _otoOrderRepository.Find(order.Base.Id);
                    await _deliveryService.PlaceDeliveryOrder(placeDeliveryOrderRequest, order.Base, null);
                    _logger.LogTrace("Delivery request was formed");
                    // The email is sent later by a Hangfire background job, which is why SendEmail
                    // is public; store is null for home delivery.
                    BackgroundJob.Enqueue(() => SendEmail(order.Base, language, client, store));
                }
            }
            else
            {
                _logger.LogTrace("Complete eSIM order: {orderId}", order?.Base.Id);
                // eSIM orders have nothing to ship, so they are completed at once through the unit
                // of work's order repository.
                await uow.OrderRepository.CompleteOrder(order.Base);
                message =
                    language == ServiceLanguage.English
                        ? "Your order " + order.Base.OtoOrderId + " has been successfully placed. Please download and check the app for eSIM configuration and installation instructions."
                        : "تم انشاء طلبك رقم " + order.Base.OtoOrderId + " بنجاح، يرجى تنزيل التطبيق والتحقق منه للحصول على إرشادات الاعدادات والتركيب الخاصة بالشريحة الإلكترونية.";

            }

            // The SMS is sent only when a branch set a message and SMS sending is enabled in the
            // general settings.
            if (!string.IsNullOrEmpty(message) && _appSettings.General.SMSSendingEnable)
            {
                await _smsService.Send(phoneNumber, message);
            }
        }

        /// <summary>
        /// Runs inside the background job: it rebuilds the order summary from the plan's offering,
        /// with IsMNP false and the order's extra SIM count, then sends it with the SIM summary
        /// email strategy.
        /// </summary>
        public async Task SendEmail(OtoOrder order, ServiceLanguage language, Client client, Store store)
        {
            try
            {
                var primaryPlan = await _primaryPlanRepository.Find(order.SelectedPlanId.Value);
                _logger.LogTrace("Primary plan received for email: {primaryPlan}", primaryPlan.Id);
                OrderSummaryResponse summary = await _utilityHuaweiService.OrderSummary(new CalOneOffFeeRequest()
                {
                    PhoneNumber = order.MSISDN,
                    PrimaryOfferingId = primaryPlan.OfferingId,
                    IsMNP = false,
                    ExtraSimCount = order.ExtraSimCount
                }, language, client.Id);
                _logger.LogTrace("Order summary received for email");

                SIMOrderSummaryEmailData summaryEmailData = new SIMOrderSummaryEmailData(order, summary, client, store,
                    language);

                await _simOrderSummaryEmailStrategy.Send(language, summaryEmailData);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error when sending sim order email");
                // The error is logged and rethrown so the background job is recorded as failed
                // rather than successful.
                throw;
            }
        }

        /// <summary>
        /// Needs either an address or a store; when both are given the address supplies the
        /// customer, while the pickup code still comes from the store.
        /// </summary>
        private PlaceDeliveryOrderRequest GetPlaceDeliveryOrderRequest(int paymentId, decimal priceSar,
            FullOrderDTO order, ClientAddress clientAddress = null, Store store = null)
        {
            if (clientAddress == null && store == null)
            {
                throw new KSAException(KSAExceptionCode.ClientAddress.InvalidOrderAddress);
            }

            return new PlaceDeliveryOrderRequest()
            {
                PaymentId = paymentId,
                ShippingNotes = order.Details?.ShippingNotes,
                DeliverySlotFrom = order.Details?.DeliverySlotFrom,
                DeliverySlotTo = order.Details?.DeliverySlotTo,
                ClientId = order.Base.ClientId,
                AssociatedOrderId = order.Base.OtoOrderId,
                Customer = clientAddress != null
                    ? OTOCustomer.FromClientAddress(clientAddress)
                    : OTOCustomer.FromStore(store),
                BoughtItem = new PurchasedItem(priceSar, DEF_PURCHASE_ITEMS_COUNT),
                PickUpLocationCode = store?.PickupLocationCode
            };
        }

        /// <summary>
        /// Returns all primary plans from the memory cache and loads them from the repository on a
        /// miss.
        /// </summary>
        private async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            string key_plans = CLIENT_PRIMARY_PLANS_KEY;

            // clear cache if freshCache
            if (_appSettings.General.CachingEnableFreeCache)
            {
                // When CachingEnableFreeCache is on, the entry is removed on every call, so each
                // call reloads the plans from the repository.
                _memoryCache.Remove(key_plans);
            }

            // Look for cache key.
            return (await _memoryCache.GetOrCreateAsync(key_plans, async entry =>
            {
                // Both expirations are in days; the entry is dropped when the absolute lifetime
                // ends or when it goes unread for the sliding period, whichever comes first.
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_appSettings.General.cachingSlidingExpirationDays));
                return await _primaryPlanRepository.GetAll();
            }));
        }
    }
}

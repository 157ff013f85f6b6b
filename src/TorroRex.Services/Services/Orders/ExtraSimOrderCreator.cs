/*
 * Creates and later completes orders for extra SIMs attached to a client's number. CreateOrder
 * checks the request against the client's extra SIM allowance and optionally stores a new shipping
 * address. It then saves one parent order plus one child record per requested SIM, charging
 * nothing for SIMs covered by the free allowance and the allowance's extra SIM price for the rest.
 * After payment, CompleteOrder marks the parent paid, then places a delivery or store-pickup
 * request and queues a summary email for physical SIMs, or completes eSIM orders directly. It ends
 * by sending a localized SMS when SMS sending is enabled in settings.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.MailChimpModel;
using TorroRex.Entities.API.Models.OrderSummaryModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.OTOModels.RequestModels;
using TorroRex.Entities.API.Models.PaymentModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Strategies.Email;
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using static TorroRex.Common.Extensions.StringExtensions;
using TorroRex.Common.Extensions;
using Hangfire;
using TorroRex.Common.Exceptions;

namespace TorroRex.Services.Services.Orders
{
    /// <summary>
    /// Order creator for extra SIM requests; the base class supplies the shared services used here,
    /// such as the order, client, delivery and delivery-details repositories, the random id source
    /// and app settings.
    /// </summary>
    public class ExtraSimOrderCreator : BaseOrderCreator<CreateExtraSimOrderModel, SimOrderView>
    {
        /// <summary>
        /// The delivery request always reports a single purchased item carrying the whole paid
        /// amount, however many SIMs the order holds.
        /// </summary>
        private const int DEF_PURCHASE_ITEMS_COUNT = 1;

        private readonly IStoreRepository _storeRepository;
        private readonly ISmsService _smsService;
        private readonly IClientAddressRepository _clientAddressRepository;
        private readonly ILogger<ExtraSimOrderCreator> _logger;
        private readonly IUtilityHuaweiService _utilityHuaweiService;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly IPickEsimService _pickEsimService;
        private readonly IExtraSimOtoOrderRepository _extraSimOtoOrderService;
        private readonly IMailChimpService _mailChimpService;
        private readonly INationalityService _nationalityService;
        private readonly IEmailSendingStrategy<SIMOrderSummaryEmailData> _simOrderSummaryEmailStrategy;

        /// <summary>
        /// Every dependency is resolved once from the service provider, so each instance keeps
        /// these references for its whole lifetime.
        /// </summary>
        public ExtraSimOrderCreator(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _clientAddressRepository = serviceProvider.GetClientAddressRepository();
            _smsService = serviceProvider.GetSmsService();
            _logger = serviceProvider.GetRequiredService<ILogger<ExtraSimOrderCreator>>();
            _storeRepository = serviceProvider.GetStoreRepository();
            _simOrderSummaryEmailStrategy = serviceProvider.GetSIMOrderSummaryEmailStrategy();
            _utilityHuaweiService = serviceProvider.GetUtilityHuaweiService();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _pickEsimService = serviceProvider.GetPickEsimService();
            _extraSimOtoOrderService = serviceProvider.GetExtraSimOtoOrderRepository();
            _mailChimpService = serviceProvider.GetMailChimpService();
            _nationalityService = serviceProvider.GetNationalityService();
        }

        /// <summary>
        /// Returns a view of the saved parent order; it throws KSAException when no client id is
        /// given, no SIMs are requested, the primary plan is missing or the request exceeds the
        /// allowance.
        /// </summary>
        public override async Task<SimOrderView> CreateOrder(CreateExtraSimOrderModel order, int? clientId, ServiceLanguage language)
        {
            int? clientAddressId = null;
            _logger.LogInformation("Create extra sim order request from frontend: {ord}", JsonSerializer.Serialize(order));

            if (!clientId.HasValue)
                throw new KSAException(KSAExceptionCode.Client.CLIENT_NOT_FOUND);

            if (order.ExtraDataSims == null || !order.ExtraDataSims.Any())
                throw new KSAException(KSAExceptionCode.Order.EXTRA_SIM_SIM_COUNT_NOT_FOUND);

            var primaryPlan = await _primaryPlanRepository.Find(order.PrimaryPlanId);

            if (primaryPlan == null) { throw new KSAException(KSAExceptionCode.Plan.PRIMARY_PLAN_NOT_FOUND); }

            // The allowance is looked up for the given MSISDN and supplies the maximum count, the
            // free count and the per-SIM price used below.
            var extraSimInfo = await _clientService.GetAllowedExtraSimInfo(clientId.Value, order.MSISDN, language);

            // Requesting exactly the allowed number passes; e.g. 2 allowed and 3 requested throws.
            if (extraSimInfo.AllowedExtraSimCount < order.ExtraDataSims.Count())
                throw new KSAException(KSAExceptionCode.Order.EXTRA_SIM_EXCEED_COUNT_LIMIT);

            if (order.DeliveryType == PickupType.Delivery)
            {
                var existingShippingAddresses = await _clientAddressRepository.GetShippingAddresses(clientId.Value);
                // Existing shipping addresses are reset before the new one is added, so the reset
                // only touches the earlier addresses.
                await _clientAddressRepository.ResetShippingAddress(existingShippingAddresses);

                var clientAddress = await _clientAddressRepository.Add(new ClientAddress(clientId.Value, order));
                clientAddressId = clientAddress.Id;

                _logger.LogTrace("Client address was created, id: {id}", clientAddress?.Id);
            }

            // eSIM orders ship nothing, so they get an empty SKU instead of a delivery service
            // lookup.
            string productSku = order.DeliveryType != PickupType.eSIM ? await _deliveryService.GetProductSku(order.ItemToBeDeliveredName) : string.Empty;

            // The SIM count is taken here, before the loop below shrinks the request list, so it
            // reflects every requested SIM.
            var otoOrder = new OtoOrder(await _rng.RandomId(), productSku, clientAddressId, clientId.Value, order, OrderType.ExtraSim, order?.ExtraDataSims?.Count ?? 0);

            // An eSIM email on the request switches the parent order to eSIM, which decides the
            // branch CompleteOrder takes later.
            if (!string.IsNullOrEmpty(order.EsimEmail)) { otoOrder.SimType = SimType.Esim; }

            otoOrder = await _orderRepository.Add(otoOrder);

            _logger.LogInformation("Added otoOrder to db with type ExtraSIM order: {order}", JsonSerializer.Serialize(otoOrder));

            // When the free allowance covers every requested SIM nothing is owed, so the payment
            // status is set to completed; e.g. 2 free and 2 requested.
            if (extraSimInfo.FreeSimCount >= order.ExtraDataSims.Count())
            {
                otoOrder.PaymentStatus = DeliveryPaymentStatus.Completed;
            }

            //deduct
            for (var i = 0; i < order.ExtraDataSims.Count(); i++)
            {
                // Free SIMs are taken from the front of the request list at zero price and removed
                // from it. E.g. 3 requested and 1 free: with i at 0, the first SIM is added free
                // and removed, and the free count falls to 0. The list then holds 2, so this loop
                // is skipped for i at 1, and both remaining SIMs are charged below. The caller's
                // request list is changed in place.
                while (extraSimInfo.FreeSimCount > 0 && order.ExtraDataSims.Count() > 0)
                {
                    await AddNewExtraSimOtoOrder(order.ExtraDataSims[i], otoOrder.Id, decimal.Zero);
                    order.ExtraDataSims.RemoveAt(i);
                    extraSimInfo.FreeSimCount--;
                }
            }

            // Whatever remains after the free SIMs are removed is charged the allowance's extra
            // SIM price.
            foreach (var simData in order.ExtraDataSims)
                await AddNewExtraSimOtoOrder(simData, otoOrder.Id, extraSimInfo.ExtraSimPrice);

            if (order.Details != null && order.DeliveryType == PickupType.Delivery)
                await _deliveryDetailsRepository.Add(new DeliveryOrderDetails(otoOrder.Id, order));

            var client = await _clientRepository.Find(clientId.Value);

            var nationality = await _nationalityService.Get(client.Nationality);

            // The communication email is preferred over the account email when it is not blank; a
            // nationality the service cannot resolve leaves Nationality null.
            await _mailChimpService.OrderSimAddOrUpdateAsync(new SimOrderData()
            {
                Email = !string.IsNullOrWhiteSpace(client.CommunicationEmail) ? client.CommunicationEmail : client.Email,
                ContactNumber = client.PhoneNumber,
                Nationality = nationality?.NameEN,
                Address = order?.Customer?.City,
                BookedNumber = order.MSISDN
            });

            _logger.LogInformation("Completed create extra sim order: {order}", JsonSerializer.Serialize(otoOrder));
            return new SimOrderView(otoOrder, new RequestCustomer(order.Customer, client));
        }

        /// <summary>
        /// Runs after payment confirmation; the SMS goes to the order's MSISDN, while the client's
        /// own phone number is only logged.
        /// </summary>
        public override async Task CompleteOrder(ConfirmPaymentRequest request, int clientId, Payment paymentRecord, UnitOfWork uow, FullOrderDTO order, PaymentDetailsDTO paymentDetails, ServiceLanguage language)
        {
            Client client = await uow.ClientRepository.Find(clientId);
            var smsphoneNumber = order.Base.MSISDN.ToSaudiNationalNumber();
            var phoneNumber = client.PhoneNumber.ToSaudiNationalNumber();

            _logger.LogTrace("Will complete order of client {client} for number {number}", client?.Id, phoneNumber);

            // The payment record's associated order id decides which order is marked paid, before
            // any delivery is placed.
            await _orderRepository.UpdateOrderPaymentStatus(paymentRecord.AssociatedOrderId, DeliveryPaymentStatus.Completed);

            _logger.LogTrace("Update Order Payment Status with Completed for {orderId}", paymentRecord.AssociatedOrderId);
            string message = null;
            // Any SIM type other than physical, such as eSIM, takes the else branch and needs no
            // delivery request.
            if (order.Base.SimType == SimType.Physic)
            {
                Store store = null;

                PlaceDeliveryOrderRequest placeDeliveryOrderRequest = null;

                // Value throws if the order has no selected plan, as it does for ClientAddressId
                // and StoreId in the branches below.
                PrimaryPlan plan = await _primaryPlanRepository.Find(order.Base.SelectedPlanId.Value);

                if (order.Base.DeliveryType == PickupType.Delivery)
                {
                    var clientAddress = await _clientAddressRepository.Find(order.Base.ClientAddressId.Value);
                    placeDeliveryOrderRequest = GetPlaceDeliveryOrderRequest(paymentRecord.Id, paymentDetails.Amount, order, clientAddress: clientAddress);
                    message = language == ServiceLanguage.En ? $"Your order {order.Base.OtoOrderId} has been successfully placed you. Expect your SIM to be delivered shortly" : "تم انشاء  طلبك رقم " + order.Base.OtoOrderId + " بنجاح، وسوف تستلم الشريحة الخاصة بك قريباً.";
                }
                else if (order.Base.DeliveryType == PickupType.Store)
                {
                    store = await _storeRepository.Find(order.Base.StoreId.Value);
                    placeDeliveryOrderRequest = GetPlaceDeliveryOrderRequest(paymentRecord.Id, paymentDetails.Amount, order, store: store);
                    message = language == ServiceLanguage.En ? $"Your order {order.Base.OtoOrderId} has been successfully placed. Please proceed to the store that you have selected to pick up your SIM." : "تم انشاء طلبك رقم " + order.Base.OtoOrderId + " بنجاح، انتقل إلى المتجر الذي اخترته لإستلام شريحتك.";
                }

                // A physical order with a delivery type other than delivery or store builds no
                // request and no message, so it gets no delivery, email or SMS.
                if (placeDeliveryOrderRequest != null)
                {
                    // The child SIM records saved during CreateOrder are read back by parent order
                    // id and passed to the delivery service.
                    var extraSimOtoOrder = await _extraSimOtoOrderService.FindByOtoOrderId(order.Base.Id);
                    await _deliveryService.PlaceDeliveryOrder(placeDeliveryOrderRequest, order.Base, extraSimOtoOrder, "");

                    _logger.LogTrace("Delivery request was formed");
                    // Hangfire runs the email later on a worker with the captured arguments, so
                    // SendEmail must stay public and a failure there does not fail this payment
                    // step.
                    BackgroundJob.Enqueue(() => SendEmail(order.Base, language, client, store));
                }
            }
            else
            {
                _logger.LogTrace("Complete eSIM order: {orderId}", order?.Base.Id);

                await uow.OrderRepository.CompleteOrder(order.Base);
                message = language == ServiceLanguage.En ? $"Your order {order.Base.OtoOrderId} has been successfully placed. Please download and check the app for eSIM configuration and installation instructions." : "تم انشاء طلبك رقم " + order.Base.OtoOrderId + " بنجاح، يرجى تنزيل التطبيق والتحقق منه للحصول على إرشادات الاعدادات والتركيب الخاصة بالشريحة الإلكترونية.";
            }

            if (!string.IsNullOrEmpty(message) && _appSettings.General.SMSSendingEnable)
            {
                await _smsService.Send(smsphoneNumber, message);
            }
        }

        /// <summary>
        /// Rethrowing after logging lets Hangfire record the background job as failed instead of
        /// treating it as done.
        /// </summary>
        public async Task SendEmail(OtoOrder order, ServiceLanguage language, Client client, Store store)
        {
           try
           {
            var _primaryPlan = await _primaryPlanRepository.Find(order.SelectedPlanId.Value);
            _logger.LogTrace("Primary plan received for email: {primaryPlan}", _primaryPlan.Id);

            // The summary is priced as a non-porting order for the plan's offering with the
            // order's extra SIM count.
            var orderSummary = await _utilityHuaweiService.OrderSummary(new CalOneOffFeeRequest()
            {
                PhoneNumber = order.MSISDN,
                PrimaryOfferingId = _primaryPlan.OfferingId,
                IsMNP = false,
                ExtraSimCount = order.ExtraSimCount
            }, language, client.Id);

            _logger.LogTrace("Order summary received for email");

            var emailData = new SIMOrderSummaryEmailData(order, orderSummary, client, store, language);
            await _simOrderSummaryEmailStrategy.Send(language, emailData);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error when sending sim order email");
                throw;
            }
        }

        /// <summary>
        /// Exactly one of clientAddress or store is expected; without an address, the customer is
        /// built from the store, and the pickup code comes only from a store.
        /// </summary>
        private PlaceDeliveryOrderRequest GetPlaceDeliveryOrderRequest(int paymentId, decimal priceSar, FullOrderDTO order, ClientAddress clientAddress = null, Store store = null)
        {
            return new PlaceDeliveryOrderRequest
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
        }

        /// <summary>
        /// For eSIM entries an ICCID is reserved through the pick service before saving; the
        /// locally built entity is returned rather than the repository's result.
        /// </summary>
        private async Task<ExtraSimOtoOrder> AddNewExtraSimOtoOrder(ExtraDataSimRequest request, int otoOrderId, decimal price)
        {
            var extraSimOrder = new ExtraSimOtoOrder
            {
                OtoOrderId = otoOrderId,
                SimType = request.SimType,
                Msisdn = request.MSISDN,
                ExternalOrderId = await _rng.RandomId(),
                Price = price,
                AddedDate = DateTime.UtcNow,
            };
            if (request.SimType == SimType.Esim)
            {
                var picEsimResponse = await _pickEsimService.PickEsim(new PickESIMBody { ProfileType = 1 }, true);
                extraSimOrder.ICCID = picEsimResponse.PickESimResponseBody.ICCID;
            }
            var extraSimOtoOrders = await _extraSimOtoOrderService.Add(extraSimOrder);
            _logger.LogInformation("ExtraSimOtoOrder entity created: {extraSimId}", extraSimOtoOrders?.Id);

            return extraSimOrder;
        }
    }
}

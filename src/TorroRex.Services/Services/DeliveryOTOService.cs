/*
 * Connects stored orders to a remote delivery API, which is reached through the inherited
 * SendRequest with an HTTP method, an endpoint name and an optional body. The read calls (health
 * check, time slots, coverage, cities, products) forward a request and reshape the response into
 * DTOs. PlaceDeliveryOrder and PlaceShopDeliveryOrder build a createOrder payload from a stored
 * OtoOrder and its client. UpdateOrder saves a status change and, for canceled or failed orders,
 * moves the client back to an earlier status. The Get...OrderDetails methods load an order, check
 * its type and combine it with plans, payments, addresses or stores into view models, with primary
 * plans read from a shared memory cache.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Enums;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Common.Helpers;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OrderModels;
using TorroRex.Entities.API.Models.OrderSummaryModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.OTOModels.RequestModels;
using TorroRex.Entities.API.Models.OTOModels.ResponseModels;
using TorroRex.Entities.API.Models.PlanModels.Mobile;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Extensions;
using TorroRex.Repositories.Repositories;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Services.Orders;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// Gets SendRequest, appSettings and memoryCache from BaseOTOService. Every repository and
    /// service below is resolved once, in the constructor, and reused by all methods.
    /// </summary>
    public class DeliveryOTOService : BaseOTOService, IDeliveryOTOService
    {
        private readonly IClientRepository _clientRepository;
        private readonly IClientAddressRepository _clientAddressRepository;
        private readonly IOtoOrderRepository _orderRepository;
        private readonly IStoreRepository _storeRepository;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly ISecondaryPlanService _secondaryPlanService;
        private readonly IRechargeDenominationRepository _rechargeDenominationRepository;
        private readonly IUtilityHuaweiService _utilityHuaweiService;
        private readonly ICommitmentService _commitmentService;
        private readonly IPurchaseRepository _purchaseRepository;
        private readonly IProductRepository _productRepository;
        private readonly IExtraSimOtoOrderRepository _extraSimOtoOrderRepository;
        private readonly IPaymentRepository _paymentRepository;
        private readonly ILogger<DeliveryOTOService> _logger;
        private readonly IEContractRepository _eContractRepository;
        private readonly IEContractService _contractService;
        private readonly IActivationTokenProcessRepository _activationTokenProcessRepository;
        private readonly IAcquisitionPromoCodeLogRepository _acquisitionPromoCodeLogRepository;
        private readonly IReferralCodeLogRepository _referralCodeLogRepository;

        /// <summary>
        /// Key of the memory cache entry that holds the full primary plan list;
        /// GetCachedPrimaryPlans both reads and fills it.
        /// </summary>
        private const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";

        /// <summary>
        /// Dependencies are pulled from the service provider through extension getters. The logger
        /// uses GetRequiredService, which throws if no logger is registered.
        /// </summary>
        public DeliveryOTOService(IServiceProvider serviceProvider,
            IMemoryCache memoryCache,
            IHttpContextAccessor httpContextAccessor) : base(serviceProvider, memoryCache, httpContextAccessor)
        {
            _orderRepository = serviceProvider.GetOtoOrderRepository();
            _clientRepository = serviceProvider.GetClientRepository();
            _clientAddressRepository = serviceProvider.GetClientAddressRepository();
            _storeRepository = serviceProvider.GetStoreRepository();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _secondaryPlanService = serviceProvider.GetSecondaryPlanService();
            _rechargeDenominationRepository = serviceProvider.GetRechargeDenominationRepository();
            _utilityHuaweiService = serviceProvider.GetUtilityHuaweiService();
            _productRepository = serviceProvider.GetProductRepository();
            _purchaseRepository = serviceProvider.GetPurchaseRepository();
            _paymentRepository = serviceProvider.GetPaymentRepository();
            _extraSimOtoOrderRepository = serviceProvider.GetExtraSimOtoOrderRepository();
            _commitmentService = serviceProvider.GetCommitmentService();
            _logger = serviceProvider.GetRequiredService<ILogger<DeliveryOTOService>>();
            _eContractRepository = serviceProvider.GetEContractRepository();
            _contractService = serviceProvider.GetEContractService();
            _activationTokenProcessRepository = serviceProvider.GetActivationTokenProcessRepository();
            _acquisitionPromoCodeLogRepository = serviceProvider.GetAcquisitionPromoCodeLogRepository();
            _referralCodeLogRepository = serviceProvider.GetReferralCodeLogRepository();

        }

        public async Task<HealthCheckResponse> HealthCheck()
        {
            // BaseOTORequest only fills the generic parameter; no body is passed with the GET.
            return await SendRequest<BaseOTORequest, HealthCheckResponse>(Entities.Enums.RequestMethod.GET, "healthCheck");
        }


        public async Task<BaseListResponse<TimeSlotDTO>> GetAvailableTimeSlots(CoordinatesModel coordinates)
        {
            // The "simCard" argument is the item kind sent to the API, the same value
            // CheckCoverage sends.
            var response = await SendRequest<TimeSlotRequest, TimeSlotResponse>(Entities.Enums.RequestMethod.POST, "availableTimeslots",
               new TimeSlotRequest(coordinates, "simCard"));
            // Stays null when the API returns nothing, so in that case the response is built from
            // a null sequence.
            IEnumerable<TimeSlotDTO> timeSlotDTOs = null;
            if (response != null)
            {

                timeSlotDTOs = OTOTimesToDateTimes(response.AvailableSlots);

                // Only slots that start within the next 24 hours, in the time zone from
                // GetARTimeZone, are kept, and both bounds are inclusive. At 10:00 local time, a
                // slot starting at 09:00 today is dropped, one at 10:00 tomorrow is kept and one
                // at 10:30 tomorrow is dropped. The Where filter is deferred, but its bounds are
                // fixed here.
                var timeZone = TimeZoneHelper.GetARTimeZone();
                DateTime dateTimeFrom = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZone);
                DateTime datetTimeTo = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow.AddHours(24), timeZone);
                timeSlotDTOs = timeSlotDTOs.Where(x => x.FromTime.CompareTo(dateTimeFrom) >= 0 && x.FromTime.CompareTo(datetTimeTo) <= 0);
            }
            return new BaseListResponse<TimeSlotDTO>(timeSlotDTOs);
        }

        public async Task<CheckCoverageDTO> CheckCoverage(CheckCoverageModel coverageModel)
        {
            return new CheckCoverageDTO(await SendRequest<CheckCoverageRequest, CheckCoverageResponse>(RequestMethod.POST, "checkCoverage",
                           new CheckCoverageRequest(coverageModel, "simCard")));
        }

        public async Task<OrderStatusView> GetOrderStatus(string orderId)
        {
            // An order id is required; null or empty input throws before any lookup.
            if (string.IsNullOrEmpty(orderId)) throw new KSAException(KSAExceptionCode.Order.InavlidOrderId);
            var order = await _orderRepository.GetByOtoOrderId(orderId);
            if (order == null) throw new KSAException(KSAExceptionCode.Order.OrderNotFound);
            // The stored status is translated to the public OrderStatus through MapOtoStatus.
            return new OrderStatusView
            {
                OrderId = order.OtoOrderId,
                OrderStatus = order.Status.MapOtoStatus(),
            };
        }

        /// <summary>
        /// The order is saved before any client change, so if the client update fails, the order
        /// keeps its new status.
        /// </summary>
        public async Task UpdateOrder(UpdateOrderModel updateModel)
        {
            var order = await _orderRepository.GetByOtoOrderId(updateModel.OrderId);
            if (order == null) throw new KSAException(KSAExceptionCode.Order.OrderNotFound);
            // Status is logged as an integer before and after Update, so the raw transition shows
            // up in the log.
            _logger.LogInformation($"Start updating order {order.OtoOrderId} with status {(int)order.Status}.");
            order.Update(updateModel);
            _logger.LogInformation($"Changed {order.OtoOrderId} to status {(int)order.Status}.");
            await _orderRepository.Update(order);
            _logger.LogInformation($"Updated successfully {order.OtoOrderId} with status {(int)order.Status}.");
            // Only statuses that MapOtoStatus maps to Canceled or Failed reach the client update;
            // every other status ends the method here.
            switch (order.Status.MapOtoStatus())
            {
                case OrderStatus.Canceled:
                case OrderStatus.Failed:
                    var client = await _clientRepository.Find(order.ClientId);
                    if (client == null)
                        throw new KSAException(KSAExceptionCode.Client.ClientNotFound);
                    // Clients in EContractRequested or OtpVerified keep their status, and nothing
                    // is written for them.
                    if (client.Status == ClientStatus.EContractRequested || client.Status == ClientStatus.OtpVerified)
                        return;
                    // PreLoad orders send the client back to OtpRequested and MNP orders to
                    // MobileNumberPorting. Other order types keep the status, but the client is
                    // still written back.
                    client.Status = order.Type switch
                    {
                        OrderType.PreLoad => ClientStatus.OtpRequested,
                        OrderType.MNP => ClientStatus.MobileNumberPorting,
                        _ => client.Status,
                    };
                    await _clientRepository.Update(client);
                    _logger.LogInformation($"Updated successfully client with status {client.Status} for {order.OtoOrderId} with status {(int)order.Status}.");
                    break;
            }
        }

        public async Task<BaseListResponse<CityDTO>> GetAvailableCities(OTOCitiesPaging paging)
        {
            // A null paging argument becomes a default OTOCitiesPaging, so a body is always sent.
            paging = paging ?? new OTOCitiesPaging();
            var response = await SendRequest<OTOCitiesPaging, CitiesResponse>(RequestMethod.POST, "availableCities",
               paging);

            // A null response gives an empty list; otherwise each entry of response.Orders becomes
            // a CityDTO.
            return response == null
                ? new BaseListResponse<CityDTO>()
                : new BaseListResponse<CityDTO>(response.Orders.Select(x => new CityDTO(x)));
        }

        public async Task<BaseListResponse<ProductDTO>> GetProducts(OTOProductsPaging paging)
        {
            paging = paging ?? new OTOProductsPaging();
            var response = await SendRequest<OTOProductsPaging, ProductsResponse>(RequestMethod.POST, "productList",
                paging);

            // Null-conditional access passes a null sequence to BaseListResponse when either the
            // response or its product list is missing.
            return new BaseListResponse<ProductDTO>(response?.Products?.Select(x => new ProductDTO(x)));
        }

        /// <summary>
        /// Requests the product list with a default OTOProductsPaging on every call. It returns the
        /// Sku of the first product whose Name equals the given name exactly, or null when none
        /// matches or the API returns nothing.
        /// </summary>
        public async Task<string> GetProductSku(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new KSAException(KSAExceptionCode.Order.ItemNameNotFound);
            var response = await SendRequest<OTOProductsPaging, ProductsResponse>(RequestMethod.POST, "productList",
                new OTOProductsPaging());
            return response?.Products?.Where(x => x.Name == name)?.FirstOrDefault()?.Sku;
        }

        /// <summary>
        /// Sends one createOrder request, either for home delivery or for store pickup. A non-empty
        /// backupPhoneNumber replaces the phone number on the loaded client entity used to build
        /// the payload; this method never calls Update on the client.
        /// </summary>
        public async Task PlaceDeliveryOrder(PlaceDeliveryOrderRequest request, OtoOrder order, IEnumerable<ExtraSimOtoOrder> extraSims, string backupPhoneNumber = "")
        {
            var client = await _clientRepository.Find(request.ClientId);
            if (!string.IsNullOrEmpty(backupPhoneNumber))
            {
                client.PhoneNumber = backupPhoneNumber;
            }
            var extraSimItemList = new List<RequestExtraSimItem>();
            if (extraSims != null && extraSims.Any())
            {
                foreach (var item in extraSims)
                {
                    // eSIM extra SIMs are skipped. Every other extra SIM adds one line item with
                    // quantity 1, the order's item name, and its price, or 0 when the price is
                    // null.
                    if (item.SimType != SimType.eSIM)
                    {
                        // PreLoad and MNP orders use a fixed SKU. Other types look the SKU up by
                        // item name, which calls the product list API once for each qualifying
                        // extra SIM.
                        extraSimItemList.Add(new RequestExtraSimItem()
                        {
                            Name = order.BoughtItemName,
                            Price = item.Price ?? 0,
                            Quantity = 1,
                            Sku = order.Type == OrderType.PreLoad || order.Type == OrderType.MNP ? "628703218006" : await GetProductSku(order.BoughtItemName)
                        });
                    }
                }
            }

            // Home delivery is chosen when the order asks for it or when any extra SIM is
            // physical. So a store-pickup order with a physical extra SIM is still sent as home
            // delivery.
            if (order.DeliveryType == PickupType.HomeDelivery || extraSims?.Any(x => x?.SimType == SimType.Physical) == true)
            {
                // On this path eRecharge orders also get the fixed SKU, which the extra SIM items
                // and the pickup path do not give them.
                var sku = order.Type == OrderType.PreLoad || order.Type == OrderType.eRecharge || order.Type == OrderType.MNP ? "628703218006" : await GetProductSku(order.BoughtItemName);
                // The order, request and client entities are serialized in full into the log
                // before the payload is built.
                _logger.LogInformation("HOME DELIVERY. Place Order to OTO: {pl}", JsonSerializer.Serialize(order));
                _logger.LogInformation("HOME DELIVERY. Place Delivery to OTO: {pl}", JsonSerializer.Serialize(request));
                _logger.LogInformation("HOME DELIVERY. Place Client to OTO: {pl}", JsonSerializer.Serialize(client));
                var homeDeliveryOrder = CreateOrderRequest.FromHomeDelivery(order, request, client, sku, extraSimItemList);
                _logger.LogInformation("HOME DELIVERY. Place Order to OTO: {pl}", JsonSerializer.Serialize(homeDeliveryOrder));
                await SendRequest<CreateOrderRequest, CreateOrderResponse>(RequestMethod.POST, "createOrder", homeDeliveryOrder);
            }
            else
            {
                // On the pickup path only PreLoad and MNP use the fixed SKU; every other type,
                // eRecharge included, looks the SKU up by item name.
                var sku = order.Type == OrderType.PreLoad || order.Type == OrderType.MNP ? "628703218006" : await GetProductSku(order.BoughtItemName);
                var pickUpOrder = CreateOrderRequest.FromPickUpFromStore(order, request, client, sku, extraSimItemList);
                _logger.LogInformation("STORE DELIVERY. Place Order to OTO: {pl}", JsonSerializer.Serialize(pickUpOrder));
                await SendRequest<CreateOrderRequest, CreateOrderResponse>(RequestMethod.POST, "createOrder", pickUpOrder);
            }
        }

        /// <summary>
        /// Shop orders get their payload from CreateOrderRequest.FromShop, with no SKU and no extra
        /// SIM items. The createOrder response is discarded.
        /// </summary>
        public async Task PlaceShopDeliveryOrder(ShopPlaceDeliveryOrderRequest request, OtoOrder order)
        {
            var client = await _clientRepository.Find(request.ClientId);
            var shopDeliveryOrder = CreateOrderRequest.FromShop(order, request, client);
            _logger.LogInformation("Place shop order: {pl}", JsonSerializer.Serialize(shopDeliveryOrder));
            await SendRequest<CreateOrderRequest, CreateOrderResponse>(RequestMethod.POST, "createOrder", shopDeliveryOrder);
        }

        /// <summary>
        /// Needs an order id or a client id. The order id wins when both are given; with only a
        /// client id, that client's latest order is used.
        /// </summary>
        public async Task<OrderDetailedMobileView> GetSIMOrderDetails(ServiceLanguage language, string orderId = null, int? clientId = null)
        {
            if (string.IsNullOrEmpty(orderId) && !clientId.HasValue) throw new KSAException(KSAExceptionCode.Order.OrderIdOrClientIdRequired);
            AddressDto address = null;
            StoreDto store = null;
            OtoOrder order = null;
            if (!string.IsNullOrEmpty(orderId))
            {
                order = await _orderRepository.GetByOtoOrderId(orderId);
            }
            else
            {
                order = await _orderRepository.GetClientsLatestOrder(clientId.Value);
            }
            if (order == null) throw new KSAException(KSAExceptionCode.Order.OrderNotFound);
            _logger.LogInformation("Getting order details of: {order}", JsonSerializer.Serialize(order));

            // Extra SIMs come first in simList, and the order's own SIM is appended last, marked
            // as the primary SIM.
            var extraSims = await _extraSimOtoOrderRepository.FindByOtoOrderId(order.Id);
            var simList = extraSims.Select(x => new SimDTO(x, false)).ToList();
            simList.Add(new SimDTO()
            {
                Id = order.Id,
                ICCID = order.ICCID,
                IsPrimarySim = true,
                MSISDN = order.MSISDN,
                SimType = order.SimType,
            });
            _logger.LogInformation("Getting sim list for order details : {order}", JsonSerializer.Serialize(simList));

            // The order must have a SelectedPlanId, because .Value throws otherwise. A plan id not
            // found in the cached list gives a null selectedPlan, which is passed on to
            // PrimaryPlanMobile.
            var allPrimaryPlans = await GetCachedPrimaryPlans();
            var selectedPlan = allPrimaryPlans.FirstOrDefault(p => p.Id == order.SelectedPlanId.Value);
            var planMobile = new PrimaryPlanMobile(selectedPlan, language, false);

            // Looks up the commitment promissory note by the order's MSISDN, client and external
            // order id. When none is found, the price summary gets CommitmentId 0.
            var commitment = await _commitmentService.GetCommitmentPromissoryNote(order.MSISDN, order.ClientId, order.OtoOrderId, language);

            // A promo code discount takes precedence; the referral discount is used only when the
            // order has no promo log, and with neither the discount stays 0. The amount goes into
            // the price summary below, which is computed for the clientId argument, or the order's
            // own client when that argument is absent.
            decimal discountAmount;
            discountAmount = 0;
            var promoDetails = await _acquisitionPromoCodeLogRepository.GetPromoLogByOrder(order.Id);
            if (promoDetails != null)
            {
                discountAmount = promoDetails.DiscountAmount;
            }
            else
            {
                var getReferralCodeDetail = await _referralCodeLogRepository.GetLogByOrder(order.Id);
                if (getReferralCodeDetail != null)
                {
                    discountAmount = getReferralCodeDetail.ReferredDiscountAmount;
                }
            }

            //calculate the total fees
            var priceSummary = await _utilityHuaweiService.OrderSummary(new CalOneOffFeeRequest()
            {
                PhoneNumber = order.MSISDN,
                PrimaryOfferingId = planMobile.OfferingId,
                SecondaryOfferingId = await _secondaryPlanService.GetOfferingId(order?.SecondaryPlanId),
                ExtraSimCount = order.ExtraSimCount,
                IsMNP = order.Type == OrderType.MNP,
                CommitmentId = commitment?.Id ?? 0,
                discountAmount = discountAmount,
            }, language, clientId ?? order.ClientId);

            // Orders whose SIM is not physical return early, with a null address and a null store.
            if (order.SimType != SimType.Physical)
                return new OrderDetailedMobileView(order, planMobile, null, null, priceSummary, simList);

            // A home delivery order without a ClientAddressId still yields an AddressDto, with
            // every field null.
            if (order.DeliveryType == PickupType.HomeDelivery)
            {
                var addressEntity = order.ClientAddressId.HasValue ? await _clientAddressRepository.Find(order.ClientAddressId.Value) : null;
                address = new AddressDto(addressEntity?.City, addressEntity?.Province, addressEntity?.AddressLine4, addressEntity?.Street, addressEntity?.PostCode);
            }
            else if (order.DeliveryType == PickupType.PickupFromStore)
            {
                // Store pickup needs a StoreId and an existing store. Name, city, region and
                // address come from the EN fields for EN and from the AR fields for any other
                // language.
                var storeEntity = await _storeRepository.Find(order.StoreId.Value);
                store = language == ServiceLanguage.EN
                    ? new StoreDto(storeEntity.Id, storeEntity.NameEN, storeEntity.CityEN, storeEntity.RegionEN, storeEntity.AddressEN, storeEntity.Latitude, storeEntity.Longitude)
                    : new StoreDto(storeEntity.Id, storeEntity.NameAR, storeEntity.CityAR, storeEntity.RegionAR, storeEntity.AddressAR, storeEntity.Latitude, storeEntity.Longitude);

            }
            // Any other delivery type reaches this point with both address and store still null.
            return new OrderDetailedMobileView(order, planMobile, address, store, priceSummary, simList);
        }

        public async Task<OrderListMobileView> GetExtraSimOrderDetails(int orderId)
        {
            // Throws before any database access while EnableMaintenaceModeForActivation is set;
            // the blue junior and SIM replacement lookups below do the same.
            if (appSettings.General.EnableMaintenaceModeForActivation)
            {
                throw new KSAException(KSAExceptionCode.Semati.InMaintenanceModeForActivation);
            }
            // This lookup returns a collection, and both null and empty count as not found.
            var order = await _orderRepository.GetOrderWithExtraSims(orderId);
            if (order == null || !order.Any())
                throw new KSAException(KSAExceptionCode.Order.OrderNotFound);
            return new OrderListMobileView(order);

        }

        public async Task<OrderListMobileView> GetBlueJuniorOrderDetails(int orderId)
        {
            if (appSettings.General.EnableMaintenaceModeForActivation)
            {
                throw new KSAException(KSAExceptionCode.Semati.InMaintenanceModeForActivation);
            }
            // Unlike the extra SIM lookup, this result is a single order and is only checked for
            // null.
            var order = await _orderRepository.GetOrderWithBlueJunior(orderId);
            if (order == null)
                throw new KSAException(KSAExceptionCode.Order.OrderNotFound);
            return new OrderListMobileView(order);
        }

        public async Task<OrderListMobileView> GetSimReplacementOrderDetails(int orderId)
        {
            if (appSettings.General.EnableMaintenaceModeForActivation)
            {
                throw new KSAException(KSAExceptionCode.Semati.InMaintenanceModeForActivation);
            }
            // Looks the order up by primary key, with no check on its type.
            var order = await _orderRepository.Find(orderId);
            if (order == null)
                throw new KSAException(KSAExceptionCode.Order.OrderNotFound);
            return new OrderListMobileView(order);
        }

        public async Task<ERechargeOrderDetails> GetERechargeOrderDetails(ServiceLanguage language, string orderId)
        {
            // An order id is required; a null or empty id throws InavlidOrderId.
            if (string.IsNullOrEmpty(orderId)) throw new KSAException(KSAExceptionCode.Order.InavlidOrderId);

            var order = await _orderRepository.GetByOtoOrderId(orderId);
            // Orders whose BoughtItemName is not exactly "eRecharge" are reported as not found,
            // the same error as a missing order.
            if (order is null || order?.BoughtItemName != "eRecharge") throw new KSAException(KSAExceptionCode.Order.OrderNotFound);


            // For eRecharge orders, SelectedPlanId holds a recharge denomination id and must be
            // present.
            var topUpPlan = await (_rechargeDenominationRepository.Find(order.SelectedPlanId.Value));
            if (topUpPlan == null)
                throw new KSAException(KSAExceptionCode.RechargeDenomination.RechargeDenominationNotFound);

            // When the order has no email and a positive client id, the client's
            // CommunicationEmail is preferred over Email. The value is set only on the returned
            // order object, not saved.
            if (string.IsNullOrEmpty(order.Email) && order.ClientId > 0)
            {
                var client = await _clientRepository.Find(order.ClientId);
                order.Email = !string.IsNullOrWhiteSpace(client.CommunicationEmail) ? client.CommunicationEmail : client.Email;
            }

            return new ERechargeOrderDetails(order, topUpPlan, language);
        }

        public async Task<ERechargeOrderDetails> GetRechargeAnyAmountOrderDetails(ServiceLanguage language, string orderId)
        {
            if (string.IsNullOrEmpty(orderId)) throw new KSAException(KSAExceptionCode.Order.InavlidOrderId);

            var order = await _orderRepository.GetByOtoOrderId(orderId);
            // Here the item name is compared with the description of OrderType.RechargeAnyAmount,
            // not with a literal string.
            if (order is null || (order?.BoughtItemName != OrderType.RechargeAnyAmount.GetDescription())) throw new KSAException(KSAExceptionCode.Order.OrderNotFound);

            // The payment is found by the external order id string, and a missing payment throws
            // PaymentNotFound.
            var paymentDetails = await _paymentRepository.GetByOrderId(orderId);
            if (paymentDetails == null)
                throw new KSAException(KSAExceptionCode.Payment.PaymentNotFound);

            if (string.IsNullOrEmpty(order.Email) && order.ClientId > 0)
            {
                var client = await _clientRepository.Find(order.ClientId);
                order.Email = !string.IsNullOrWhiteSpace(client.CommunicationEmail) ? client.CommunicationEmail : client.Email;
            }

            // The recharge amount is the paid amount minus what getVAT returns for it. For
            // example, if getVAT gives 15 on a payment of 115, the amount shown is 100.
            var rechargeAmount = paymentDetails.Amount - paymentDetails.Amount.getVAT();

            return new ERechargeOrderDetails(order, rechargeAmount, language);
        }

        public async Task<ShopOrderDetails> GetShopOrderDetails(ServiceLanguage language, string associatedOrderId, int clientId)
        {
            if (string.IsNullOrEmpty(associatedOrderId)) throw new KSAException(KSAExceptionCode.Order.InavlidOrderId);

            var order = await _orderRepository.GetByOtoOrderId(associatedOrderId);
            // Shop orders are matched against the description of OrderType.shop.
            if (order is null || (order?.BoughtItemName != OrderType.shop.GetDescription())) throw new KSAException(KSAExceptionCode.Order.OrderNotFound);

            // The client comes from the clientId argument, not from order.ClientId. Its name is
            // the EN or AR first and last names joined by a space.
            var client = await _clientRepository.Find(clientId);

            // The order must have a ClientAddressId that points to an existing address.
            var address = await _clientAddressRepository.Find(order.ClientAddressId.Value);
            var addressDTO = new AddressDto(address.City, address.Province, address.AddressLine4, address.Street, address.PostCode);
            var clientName = language == ServiceLanguage.EN ? client.FirstName + " " + client.LastName : client.FirstNameAR + " " + client.LastNameAR;

            // The order's purchases are joined with their products, and ShopOrderCreator turns
            // them into language-specific line details.
            var purchases = await _purchaseRepository.GetAll(order.Id);
            var products = await _productRepository.GetCartItems(purchases.Select(x => x.ProductId));
            var purchasesDetails = ShopOrderCreator.GetPurchasesDetails(purchases, products, language);

            // A payment still in Processing status is preferred. If there is none, the payment
            // found by order id is used, and its Amount is reported as the total.
            var paymentDetails = (await _paymentRepository.GetManyByPaymentStatus(associatedOrderId, PaymentStatus.Processing))?.FirstOrDefault();
            if (paymentDetails == null)
            {
                paymentDetails = await _paymentRepository.GetByOrderId(associatedOrderId);
            }

            return new ShopOrderDetails(order, addressDTO, clientName, paymentDetails.Amount, purchasesDetails);
        }

        public async Task<InvoiceOrderDetails> GetInvoiceOrderDetails(string associatedOrderId)
        {
            if (string.IsNullOrEmpty(associatedOrderId)) throw new KSAException(KSAExceptionCode.Order.InavlidOrderId);

            var order = await _orderRepository.GetByOtoOrderId(associatedOrderId);
            // Invoice orders are matched to OrderType.bulk by its enum name through ToString, not
            // by its description.
            if (order is null || (order?.BoughtItemName != OrderType.bulk.ToString())) throw new KSAException(KSAExceptionCode.Order.OrderNotFound);

            // The payment is chosen the same way as for shop orders: a Processing payment first,
            // then the order's payment by id.
            var paymentDetails = (await _paymentRepository.GetManyByPaymentStatus(associatedOrderId, PaymentStatus.Processing))?.FirstOrDefault();
            if (paymentDetails == null)
            {
                paymentDetails = await _paymentRepository.GetByOrderId(associatedOrderId);
            }

            return new InvoiceOrderDetails(order, paymentDetails.Amount);
        }

        /// <summary>
        /// Convert from OTO time and day to TimeSlotDTO
        /// </summary>
        /// <param name="day">dd/MM/yyyy</param>
        /// <param name="hourInterval">9:00AM-1:00PM</param>
        /// <returns></returns>
        private static TimeSlotDTO OTOTimeToTimeSlot(string day, string hourInterval)
        {
            // Splits the interval at the hyphen and parses each end together with the day in
            // invariant culture. Each end is tried first as hour:minute with AM/PM, such as
            // 9:00AM, then as hour only, such as 9AM. For "9:00AM-1PM", the slot runs from 09:00
            // to 13:00 on that day; an end that fits neither format throws TimeSlotFormatFailed.
            var hour = hourInterval.Split("-", StringSplitOptions.None);
            if (!DateTime.TryParseExact($"{day} {hour[0]}", "dd/MM/yyyy h:mmtt", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime fromTime)
                && !DateTime.TryParseExact($"{day} {hour[0]}", "dd/MM/yyyy htt", CultureInfo.InvariantCulture, DateTimeStyles.None, out fromTime))
                throw new KSAException(KSAExceptionCode.Order.TimeSlotFormatFailed);
            // The end time is built on the same day as the start, so an interval crossing midnight
            // gives an end earlier than its start.
            if (!DateTime.TryParseExact($"{day} {hour[1]}", "dd/MM/yyyy h:mmtt", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime toTime)
                && !DateTime.TryParseExact($"{day} {hour[1]}", "dd/MM/yyyy htt", CultureInfo.InvariantCulture, DateTimeStyles.None, out toTime))
                throw new KSAException(KSAExceptionCode.Order.TimeSlotFormatFailed);
            return new TimeSlotDTO(fromTime, toTime);
        }

        /// <summary>
        /// Flattens each day's interval strings into slots, keeping their order. A null array or a
        /// null day entry is skipped, but each remaining entry's Times is iterated directly.
        /// </summary>
        private IEnumerable<TimeSlotDTO> OTOTimesToDateTimes(AvailableSlot[] times)
        {
            var result = new List<TimeSlotDTO>();
            if (times != null)
            {

                foreach (var item in times)
                {
                    if (item != null)
                    {
                        foreach (var time in item.Times)
                        {
                            result.Add(OTOTimeToTimeSlot(item.Day, time));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only the client that owns the order may change it. Only PreLoad orders with a Custom
        /// number tier are changed; any other order returns without error or change.
        /// </summary>
        public async Task ChangeMsisdn(int clientId, ChangeMsisdnRequest request)
        {
            _logger.LogInformation($"@ChangeMsisdn: for order id: {request.OrderId}, with new msisdn: {request.NewMsisdn}");

            var order = await _orderRepository.Find(request.OrderId);

            if (order == null)
                throw new KSAException(KSAExceptionCode.Order.OrderNotFound);

            if (order.ClientId != clientId)
                throw new KSAException(KSAExceptionCode.General.InvalidRequest);

            if (order.Type == OrderType.PreLoad && order.NumberTier == NumberTiers.Custom)
            {
                _logger.LogInformation($"@ChangeMsisdn: for order id: {request.OrderId}, from old msisdn: {order.MSISDN} to new msisdn: {request.NewMsisdn}");

                // The order stores the new number with its country code removed, while the
                // EContract below stores it through ToSaudiNationalNumber.
                order.MSISDN = request.NewMsisdn.RemoveCountryCode();
                await _orderRepository.Update(order);

                // The order is already saved at this point, so a failure here leaves the order
                // with the new number and the EContract with the old one.
                var eContract = await _eContractRepository.GetByOrderId(order.Id);

                if (eContract != null)
                {
                    _logger.LogInformation($"@ChangeMsisdn: Updating EContract's Msisdn for clientId: {clientId}, orderId: {request.OrderId} from {eContract.SelectedMsisdn} to {request.NewMsisdn}" +
                         $" will create a new one");
                    eContract.SelectedMsisdn = request.NewMsisdn.ToSaudiNationalNumber();
                    await _eContractRepository.Update(eContract);
                }

                // Marks the order's activation token process record as expired after the number
                // change. Any exception in this step is swallowed, so the changes already saved
                // stay in place and the call still succeeds.
                try
                {
                    var getActivationInfo = await _activationTokenProcessRepository.GetActivationInfoByOrderId(order.Id);
                    if (getActivationInfo != null)
                    {
                        getActivationInfo.IsExpired = true;
                        await _activationTokenProcessRepository.Update(getActivationInfo);
                    }
                }
                catch { }
            }

        }

        /// <summary>
        /// When CachingEnableFreeCache is on, the entry is removed first, so every call reloads the
        /// plans from the repository.
        /// </summary>
        private async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            var cacheKey = CLIENT_PRIMARY_PLANS_KEY;
            if (appSettings.General.CachingEnableFreeCache)
                memoryCache.Remove(cacheKey);
            return await memoryCache.GetOrCreateAsync<IEnumerable<PrimaryPlan>>(cacheKey, async (cacheEntry) =>
            {
                // Otherwise the list is loaded once and kept until its absolute lifetime from
                // settings passes, or until it goes unread for the sliding period, whichever comes
                // first; both periods are in days.
                cacheEntry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                cacheEntry.SetSlidingExpiration(TimeSpan.FromDays(appSettings.General.cachingSlidingExpirationDays));
                return await _primaryPlanRepository.GetAll();
            });
        }

    }
}

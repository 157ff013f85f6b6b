/*
 * Creates port-in SIM orders and completes them once payment is confirmed. CreateOrder checks the
 * client, the plan against the SIM type, and that no order is still open. It then saves the
 * address, picks eSIM ICCIDs, writes the OtoOrder, its extra SIMs and delivery details, and links
 * the port-in request and an e-contract to the new order id. CompleteOrder marks the payment
 * completed and takes one of two paths. If any SIM is physical, it places a delivery order,
 * updates the client status, commits the unit of work and queues SendEmail as a Hangfire job;
 * otherwise it completes the order directly. Both paths may end with an SMS.
 */
using System;
using System.Linq;
using Hangfire;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Enums;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.EContractModels;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.OTOModels.RequestModels;
using TorroRex.Entities.API.Models.PaymentModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Strategies.Email;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using TorroRex.Entities.Database.Models.InventoryServices;
using TorroRex.Entities.Extensions;
using TorroRex.Services.Base;

namespace TorroRex.Services.Services.Orders
{
    /// <summary>
    /// Port-in flavour of the generic order creator: it takes a CreatePortInOrderModel and returns
    /// a SimOrderView. Order, client, delivery, delivery-details and random-id dependencies come
    /// from the base class.
    /// </summary>
    public class PortInOrderCreator : BaseOrderCreator<CreatePortInOrderModel,
        SimOrderView>
    {
        private readonly ILogger<PortInOrderCreator> _logger;
        private readonly IClientAddressRepository _clientAddressRepository;
        private readonly INumberPortabilityRepository _portabilityRepository;
        private readonly IEContractRepository _eContractRepository;
        private readonly IStoreRepository _storeRepository;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly INationalityRepository _nationalityRepository;
        private readonly IUtilityHuaweiService _utilityHuaweiService;
        private readonly IEmailSendingStrategy<SIMOrderSummaryEmailData> _simOrderSummaryEmailStrategy;
        private readonly ISmsService _smsService;
        private readonly IPickEsimService _pickEsimService;
        private readonly IAdjustService _adjustService;
        /// <summary>
        /// Stores one row per extra SIM. CreateOrder writes these rows and CompleteOrder reads them
        /// back by the order's database id.
        /// </summary>
        private readonly IExtraSimOtoOrderRepository _extraSimOtoOrderService;
        private readonly ICommitmentService _commitmentService;
        private readonly IEContractService _contractService;

        /// <summary>
        /// Every dependency is resolved once here. GetRequiredService throws if no logger is
        /// registered; the other lookups are extension helpers on the provider.
        /// </summary>
        public PortInOrderCreator(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _logger = serviceProvider.GetRequiredService<ILogger<PortInOrderCreator>>();
            _clientAddressRepository = serviceProvider.GetClientAddressRepository();
            _portabilityRepository = serviceProvider.GetNumberPortabilityRepository();
            _eContractRepository = serviceProvider.GetEContractRepository();
            _storeRepository = serviceProvider.GetStoreRepository();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _nationalityRepository = serviceProvider.GetNationalityRepository();
            _utilityHuaweiService = serviceProvider.GetUtilityHuaweiService();
            _simOrderSummaryEmailStrategy = serviceProvider.GetSIMOrderSummaryEmailStrategy();
            _smsService = serviceProvider.GetSmsService();
            _pickEsimService = serviceProvider.GetPickEsimService();
            _adjustService = serviceProvider.GetAdjustService();
            _commitmentService = serviceProvider.GetCommitmentService();
            _extraSimOtoOrderService = serviceProvider.GetExtraSimOtoOrderRepository();
            _contractService = serviceProvider.GetEContractService();
        }

        /// <summary>
        /// clientId is optional in the signature, but a null value is rejected at once with
        /// ClientNotFound.
        /// </summary>
        public override async Task<SimOrderView> CreateOrder(CreatePortInOrderModel order,
            int? clientId = null, ServiceLanguage language = ServiceLanguage.English)
        {
            int? clientAddressId = default;
            
            _logger.LogInformation("Create PortIn Order request from frontend: {ord}",
                    System.Text.Json.JsonSerializer.Serialize(order));
            if (!clientId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.Client.ClientNotFound);
            }

            var primaryPlan = await _primaryPlanRepository.Find(order.PrimaryPlanId);
            if (primaryPlan == null)
            {
                throw new KSAException(KSAExceptionCode.Plan.PlanNotFound);
            }

            // The plan does not match the SIM type when a physical SIM is paired with an eSIM
            // plan, or an eSIM with a non-eSIM plan. Such a mismatch is rejected only for new-user
            // plans that are not zero packages. For example, a physical SIM on an eSIM
            // zero-package plan still passes.
            if ((order.SimType == SimType.Sim && primaryPlan.HasESim)
                || (order.SimType == SimType.ESim && !primaryPlan.HasESim))
            {
                if (primaryPlan.IsNewUserPlan && !primaryPlan.IsZeroPackage)
                {
                    throw new KSAException(KSAExceptionCode.Plan.OldPlanStoreError);
                }
            }

            // Every stored order status is mapped to the OTO status first. A single order in New
            // or InProgress blocks the request, while finished or cancelled orders do not.
            var clientOrders = await _orderRepository.GetClientSimOrders(clientId.Value);
            var activeOrders = clientOrders.Where(x => x.Status.MapOtoStatus() == OrderStatus.New
                                                       || x.Status.MapOtoStatus() == OrderStatus.InProgress)
                .ToList();
            if (activeOrders.Any())
            {
                throw new KSAException(KSAExceptionCode.Order.HasActiveOrder);
            }

            // An address row is saved only for home delivery that carries customer data. In every
            // other case clientAddressId stays null for the OtoOrder.
            if (order.DeliveryType == PickupType.HomeDelivery && order.Customer != null)
            {
                var clientAddress = await _clientAddressRepository.Add(new ClientAddress(clientId.Value, order));
                clientAddressId = clientAddress?.Id;

                _logger.LogTrace("Client address was created, id: {id}", clientAddress?.Id);
            }

            // The eSIM profile is picked before the order row exists. Its ICCID is written back
            // onto the incoming model, which is then handed to the OtoOrder constructor.
            PickESimResponse eSim = default;
            if (order.SimType == SimType.ESim)
            {
                var bodyPickEsim = new Entities.API.Models.HuaweiModels.PickESIMBody() { ProfileType = 1 };
                eSim = await _pickEsimService.PickEsim(bodyPickEsim, true);
                order.ICCID = eSim.PickESimResponseBody.ICCID;
            }

            var portInRequest = await _portabilityRepository.Find(order.PortInRequestId);
            // The external order id comes from the random-id service and the SKU from the delivery
            // item name. The extra SIM count is the length of ExtraDataSims, or 0 when the list is
            // null.
            var otoOrder = new OtoOrder(await _rng.RandomId(), 
                await _deliveryService.GetProductSku(order.ItemToBeDeliveredName),
                clientAddressId, portInRequest, order,order?.ExtraDataSims?.Count ?? 0);
            var client = await _clientRepository.Find(clientId.Value);
            // If no nationality matches the client's value, both the Arabic and English names end
            // up null through the null-conditional access.
            var nationality = await _nationalityRepository.Find(client.Nationality);
            (otoOrder.NationalityAr, otoOrder.NationalityEn) = (nationality?.ArabicName, nationality?.EnglishName);
            // Add returns the saved entity. Its Id is required by every link below, so all of
            // those steps must stay after this line.
            otoOrder = await _orderRepository.Add(otoOrder);
            _logger.LogInformation("OtoOrder entity for PortIn created: {orddb}", otoOrder?.Id);

            // Ties the port-in request to the new order so the two can be found from each other.
            portInRequest.AssociatedOrderId = otoOrder.Id;
            await _portabilityRepository.Update(portInRequest);

            // Each extra SIM gets its own row under the order. Only eSIM entries call the pick
            // service for an ICCID. For example, one eSIM plus one physical extra gives two rows
            // and one pick call.
            if (order.ExtraDataSims != null && order.ExtraDataSims.Any())
            {
                foreach (var item in order.ExtraDataSims)
                {
                    
                    var extraOrder = new ExtraSimOtoOrder()
                    {
                        OtoOrderId = otoOrder.Id,
                        SimType = item.SimType,
                        Msisdn = item.MSISDN
                    };
                    if (item.SimType == SimType.ESim)
                    {
                        var bodyPickEsim = new Entities.API.Models.HuaweiModels.PickESIMBody() { ProfileType = 1 };
                        PickESimResponse eSimExtra = await _pickEsimService.PickEsim(bodyPickEsim, true);
                        extraOrder.ICCID = eSimExtra.PickESimResponseBody.ICCID;
                    }

                    var extraOrderDb = await _extraSimOtoOrderService.Add(extraOrder);
                    _logger.LogInformation("ExtraSimOtoOrder entity created: {extraSimId}", extraOrderDb?.Id);
                }
            }

            // Delivery details are saved only when the request carries them;
            // GetPlaceDeliveryOrderRequest later reads the slots and notes through
            // null-conditionals.
            if (order.Details != null)
            {
                await _deliveryDetailsRepository.Add(new DeliveryOrderDetails(otoOrder.Id, order));
            }

            // The supplied contract is reused only if it exists and belongs to this client.
            // Otherwise a new one is formed from the saved order's MSISDN, number tier and plans,
            // with null plan ids sent as 0. The new contract is then reloaded by its id.
            var econtract = await _eContractRepository.Find(order.EContractId);
            if (econtract == null || econtract.ClientId != clientId.Value)
            {
                _logger.LogInformation("Econtract was null for order: {0}, Re-Creating a new contract..", otoOrder.Id);
                // Create new Econtract with the exisiting data
                var reCreateContract = await _contractService.FormEContract(clientId.Value,language, new FormEContractRequest
                {
                    SelectedMsisdn = otoOrder.MSISDN.ToSaudiNationalNumber()
                    ,SelectedNumberCategory = otoOrder.NumberTier
                    ,SelectedPlanId = otoOrder.SelectedPlanId ?? 0
                    ,SecondaryPlanId = otoOrder.SecondaryPlanId ?? 0
                });
                econtract = await _eContractRepository.Find(reCreateContract.Id);
                _logger.LogInformation("Econtract was Re-Created for order: {0}, with contract Id: {1}", otoOrder.Id,econtract?.Id);
            }
            _logger.LogInformation("Econtract created: {cntr}", econtract?.Id);

            // Both a reused and a re-created contract are linked to the order here.
            econtract.AssociatedOrderId = otoOrder.Id;
            await _eContractRepository.Update(econtract);
            _logger.LogTrace("Order was associated to contract.");

            // The view pairs the saved order with the request's customer data and the stored
            // client.
            return new SimOrderView(otoOrder, new RequestCustomer(order.Customer, client));
        }

        /// <summary>
        /// Client lookups, status changes and order completion go through uow and are committed
        /// explicitly in each branch. message is assigned on every path so the SMS at the end
        /// always has text.
        /// </summary>
        public override async Task CompleteOrder(ConfirmPaymentRequest request, int clientId,
            Payment paymentRecord, UnitOfWork uow, FullOrderDTO order, PaymentDetailsDTO paymentDetails, ServiceLanguage language)
        {
            var client = await uow.ClientRepository.Find(clientId);
            var phoneNumber = client.PhoneNumber.ToSaudiNationalNumber();
            _logger.LogTrace("Will complete order of client {client} for number {number}", client?.Id, phoneNumber);

            await _orderRepository.UpdateOrderPaymentStatus(paymentRecord.AssociatedOrderId,
                    DeliveryPaymentStatus.Completed);
            _logger.LogTrace("Update Order Payment Status with Completed for {number}", paymentRecord.AssociatedOrderId);
            // Extra SIMs are looked up by the order's database id, which is the OtoOrderId column
            // stored on each row in CreateOrder.
            var extraSims = await _extraSimOtoOrderService.FindByOtoOrderId(order.Base.Id);
            string message;
            // The delivery path runs if the main SIM is physical or any extra SIM is physical. For
            // example, an eSIM main line with one physical extra still needs delivery.
            if (order.Base.SimType == SimType.Sim || (extraSims != null && extraSims.Any(x=>x.SimType == SimType.Sim)))
            {
                Store store = default;
                PlaceDeliveryOrderRequest deliveryOrderRequest =default;
                // SelectedPlanId must be set here; the plan supplies the payment type and hybrid
                // flag for the Adjust events.
                var primaryPlan = await _primaryPlanRepository.Find(order.Base.SelectedPlanId.Value);

                // For home delivery the courier request uses the saved address, looked up only
                // when the order has an address id.
                if (order.Base.DeliveryType == PickupType.HomeDelivery)
                {
                    var clientAddress = order.Base.ClientAddressId.HasValue
                        ? await _clientAddressRepository.Find(order.Base.ClientAddressId.Value)
                        : null;
                    deliveryOrderRequest = GetPlaceDeliveryOrderRequest(paymentRecord.Id, paymentDetails.Amount, order,
                        clientAddress);

                    // The Adjust event sends the paid amount converted from decimal to float,
                    // along with whether the main line is an eSIM.
                    await _adjustService.SubmitEvent(new AdjustEventParameters(
                        AdjustEvent.SimHomeDelivery,
                        primaryPlan.PaymentType,
                        primaryPlan.IsHybrid,
                        client.Id,
                        order.Base.Id,
                        order.Base.SimType == SimType.ESim,
                        order.Base.MSISDN,
                        (float)paymentDetails.Amount));
                    // Any language other than English gets the Arabic text.
                    message = language == ServiceLanguage.English
                                ? $"Your order {order.Base.OtoOrderId} has been successfully placed you. Expect your SIM to be delivered shortly"
                                : $"تم انشاء  طلبك رقم {order.Base.OtoOrderId} بنجاح، وسوف تستلم الشريحة الخاصة بك قريباً.";
                }
                else if (order.Base.DeliveryType == PickupType.StorePickup)
                {
                    // Store pickup needs StoreId on the order. The store loaded here is also
                    // passed to the email job.
                    store = await _storeRepository.Find(order.Base.StoreId.Value);
                    deliveryOrderRequest = GetPlaceDeliveryOrderRequest(paymentRecord.Id, paymentDetails.Amount, order, store: store);

                    message = language == ServiceLanguage.English
                                                   ? $"Your order {order.Base.OtoOrderId} has been successfully placed. Please proceed to the store that you have selected to pick up your SIM."
                                                   : $"تم انشاء طلبك رقم {order.Base.OtoOrderId} بنجاح، انتقل إلى المتجر الذي اخترته لإستلام شريحتك.";
                }
                else
                {
                    // Other delivery types, such as eSIM ATM delivery, build no courier request
                    // and only get a generic message.
                    message = language == ServiceLanguage.English
                        ? $"Your order {order.Base.OtoOrderId} has been successfully placed."
                        : $"تم انشاء طلبك رقم {order.Base.OtoOrderId}" ; 
                }

                // The request is non-null only after home delivery or store pickup, so only those
                // two types reach the delivery service, together with the extra SIM rows.
                if(deliveryOrderRequest !=null)
                {
                    await _deliveryService.PlaceDeliveryOrder(deliveryOrderRequest, order.Base, extraSims);
                    _logger.LogTrace("Delivery request was formed");
                }

                // ESIM ATM delivery sets its own client status and sends the PortInEsim event.
                // Every other delivery type sets SimDeliveryRequested.
                if (order.Base.DeliveryType == PickupType.ESimATMDelivery)
                {
                    await uow.ClientRepository.UpdateStatus(clientId, ClientStatus.ESimAtmDelivery);

                    await _adjustService.SubmitEvent(new AdjustEventParameters(
                        AdjustEvent.PortInEsim,
                        primaryPlan.PaymentType, 
                        primaryPlan.IsHybrid, 
                        client.Id,
                        order.Base.Id,
                        order.Base.SimType == SimType.ESim,
                        order.Base.MSISDN,
                        (float)paymentDetails.Amount));
                }
                else
                {
                    await uow.ClientRepository.UpdateStatus(clientId, ClientStatus.SimDeliveryRequested);
                }
                
                _logger.LogTrace("Client status updated to: {status}", client?.Status);
                // The commit happens before the email job is queued, so the job runs after the
                // status change has been stored.
                uow.Commit();

                // Hangfire serializes the arguments when the job is queued and later calls the
                // public SendEmail. store is null unless the order was a store pickup.
                BackgroundJob.Enqueue(() => SendEmail(order.Base, language, client, store));
            }
            else
            {
                // For eSIM-only orders, with no physical SIM at all, the order is completed
                // directly with no delivery request and no email.
                await uow.OrderRepository.CompleteOrder(order.Base);
                await uow.ClientRepository.UpdateStatus(order.Base.ClientId, ClientStatus.ESimAtmDelivery);
                uow.Commit();
                message = language == ServiceLanguage.English
                    ? $"Your order {order.Base.OtoOrderId} has been successfully placed. Please download and check the app for eSIM configuration and installation instructions."
                    : $"تم انشاء طلبك رقم {order.Base.OtoOrderId} بنجاح، يرجى تنزيل التطبيق والتحقق منه للحصول على إرشادات الاعدادات والتركيب الخاصة بالشريحة الإلكترونية."; 
            }
            // The SMS goes to the client's registered phone number, not to the ported MSISDN, and
            // only when the global flag is on.
            if (General.SMSSendingEnable)
            {
                await _smsService.Send(phoneNumber, message);
            }
        }


        /// <summary>
        /// Runs as a background job with only the serialized order, client and store, so the plan
        /// and commitment are loaded again here. Logging and then rethrowing lets Hangfire record
        /// the job as failed.
        /// </summary>
        public async Task SendEmail(OtoOrder order, ServiceLanguage language, Client client, Store store)
        {
            try
            {
                var primaryPlan = await _primaryPlanRepository.Find(order.SelectedPlanId.Value);
                _logger.LogTrace("Primary plan received for email: {primaryPlan}", primaryPlan.Id);

                // When no commitment is found, the fee request gets commitment id 0.
                var commitment = await _commitmentService.GetCommitmentByMsisdnAndClientId(order.MSISDN, order.ClientId, language, order.OtoOrderId);
                // IsMNP is set to true because every order from this creator is a port-in.
                // ExtraSimCount is the value stored on the order at creation.
                var summary = await _utilityHuaweiService.OrderSummary(new Entities.API.Models.HuaweiModels.CalOneOffFeeRequest()
                {
                    PhoneNumber = order.MSISDN,
                    PrimaryOfferingId = primaryPlan.OfferingId,
                    IsMNP = true,
                    ExtraSimCount = order.ExtraSimCount,
                    CommitmentId = commitment?.Id ?? 0
                }, language, client.Id);
                _logger.LogTrace("Order summary received for email");

                // The summary email combines the order, the fee summary, the client and the
                // optional pickup store.
                var simOrderSummaryEmailData = new SIMOrderSummaryEmailData(order, summary, client, store, language);
                await _simOrderSummaryEmailStrategy.Send(language, simOrderSummaryEmailData);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error when sending sim order email");
                throw;
            }
        }

        /// <summary>
        /// The courier customer comes from the client address when one is given, and otherwise from
        /// the store. AssociatedOrderId is the external OtoOrderId, not the database id.
        /// </summary>
        private PlaceDeliveryOrderRequest GetPlaceDeliveryOrderRequest(int paymentId, decimal price, FullOrderDTO order,
            ClientAddress clientAddress = default,
            Store store = default)
        {
            var request = new PlaceDeliveryOrderRequest
            {
                PaymentId = paymentId,
                ShippingNotes = order.Details?.ShippingNotes,
                DeliverySlotFrom = order.Details?.DeliverySlotFrom,
                DeliverySlotTo = order.Details?.DeliverySlotTo,
                ClientId = order.Base.ClientId,
                AssociatedOrderId = order.Base.OtoOrderId,
                Customer = clientAddress != null
                    ? OTOCustomer.FromClientAddress(clientAddress)
                    : OTOCustomer.FromStore(store)
            };

            // The whole payment is sent as one purchased item with quantity 1. For example, a
            // payment of 150 becomes PurchasedItem(150, 1).
            request.BoughtItem = new PurchasedItem(price, 1);

            return request;
        }
    }
}

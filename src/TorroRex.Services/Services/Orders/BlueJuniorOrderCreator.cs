/*
 * Creates and completes orders for a junior line under a client's account. CreateOrder validates
 * the client's number and current primary offering, returns an already existing matching order if
 * one is found, checks plan tags and the junior limit, picks an eSIM when needed, stores the
 * order, links an e-contract to it and sends the order data to MailChimp. CompleteOrder runs after
 * payment: it marks the payment completed, completes and commits the order through the unit of
 * work, then writes a junior log record with status NEW. CreateOrder counts these log records, as
 * returned by GetJuniorListNotStatus with DEL, against the plan's allowed junior count.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.MailChimpModel;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.OTOModels.RequestModels;
using TorroRex.Entities.API.Models.PaymentModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.Database;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.InventoryServices;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Strategies.Email;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Orders
{
    /// <summary>
    /// Relies on _clientRepository, _clientMssisdnRepository, _orderRepository and _rng, which come
    /// from BaseOrderCreator.
    /// </summary>
    public class BlueJuniorOrderCreator : BaseOrderCreator<CreateBlueJuniorOrderModel, SimOrderView>
    {
        private const int DEF_PURCHASE_ITEMS_COUNT = 1;
        private readonly IClientAddressRepository _clientAddressRepository;
        private readonly IStoreRepository _storeRepository;
        private readonly ILogger<BlueJuniorOrderCreator> _logger;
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
        private readonly IJuniorBlueLogRepository _juniorBlueLogRepository;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly IPlanTagRepository _planTagRepository;
        /// <summary>
        /// Every dependency is resolved once here and held for the life of the instance; the logger
        /// uses GetRequiredService, which throws if no logger is registered.
        /// </summary>
        public BlueJuniorOrderCreator(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _clientAddressRepository = serviceProvider.GetClientAddressRepository();
            _smsService = serviceProvider.GetSmsService();
            _logger = serviceProvider.GetRequiredService<ILogger<BlueJuniorOrderCreator>>();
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
            _juniorBlueLogRepository = serviceProvider.GetJuniorBlueLogRepository();
            _offeringHuaweiService = serviceProvider.GetOfferingHuaweiService();
            _planTagRepository = serviceProvider.GetPlanTagRepository();
        }
        public async override Task<SimOrderView> CreateOrder(CreateBlueJuniorOrderModel order, int? clientId, ServiceLanguage language)
        {
            // The whole request is serialized and logged before any validation runs.
            _logger.LogInformation("Create order request from frontend: {ord}", JsonSerializer.Serialize(order));

            // A missing client id is reported with the same Client_InvalidMsisdn code as a client
            // that has no stored number.
            if (!clientId.HasValue)
                throw new KSAException(KSAExceptionCode.Client_InvalidMsisdn);

            var client = await _clientRepository.Find(clientId.Value);
            var phoneNumber = await _clientMssisdnRepository.Get(clientId.Value);
            if (phoneNumber == null)
                throw new KSAException(KSAExceptionCode.Client_InvalidMsisdn);

            // The offering is queried with the client's stored number, and this call is made even
            // when an existing order is returned just below.
            var purchasedOffering = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(phoneNumber.PhoneNumber);

            // An order that already matches this client and request model is returned as is, with
            // empty address fields. The plan checks, SIM pick, contract and MailChimp steps are
            // all skipped for it.
            var existingOrder = await _orderRepository.GetExistingSIMJuniorOrder(clientId.Value, order);
            if (existingOrder != null)
                return new SimOrderView(existingOrder, new RequestCustomer() { City = "", Address = "", District = "", PostCode = "" });

            // The primary plan is found by the offering the number currently has, not by any plan
            // id in the request.
            var primaryPlan = await _primaryPlanRepository.Get(purchasedOffering.OfferingId);
            if (primaryPlan == null)
                throw new KSAException(KSAExceptionCode.Plan_PlanNotFound);

            // The tag rule applies only when a secondary plan is chosen. Both plans need an
            // assigned tag with the same TagId. For example, primary tag 3 with secondary tag 5
            // throws Plan_TagNotMatchedWithPlan, and so does a missing tag on either plan.
            if (order.SecondaryPlanId != null)
            {
                var secondaryPlan = await _secondaryPlanPlanRepository.Find(order.SecondaryPlanId.Value);
                if (secondaryPlan == null)
                    throw new KSAException(KSAExceptionCode.Plan_PlanNotFound);

                var _assignedPrimaryPlanTag = await _planTagRepository.GetAssignedPrimaryPlanTag(primaryPlan.Id);
                var _assignedSecondaryPlanTag = await _planTagRepository.GetAssignedSecondaryPlanTag(secondaryPlan.Id);
                if (_assignedPrimaryPlanTag == null || _assignedSecondaryPlanTag == null)
                    throw new KSAException(KSAExceptionCode.Plan_TagNotMatchedWithPlan);

                if (_assignedPrimaryPlanTag.TagId != _assignedSecondaryPlanTag.TagId)
                    throw new KSAException(KSAExceptionCode.Plan_TagNotMatchedWithPlan);
            }

            // With AllowedJuniorCount 2, two listed juniors give 2 >= 2 and throw Order_JuniorMax,
            // while one junior passes. An allowed count of 0 rejects every order.
            var juniorActiveList = await _juniorBlueLogRepository.GetJuniorListNotStatus(clientId.GetValueOrDefault(), Entities.Enums.BlueFlowStatus.DEL);
            if (juniorActiveList.Count() >= primaryPlan.AllowedJuniorCount)
                throw new KSAException(KSAExceptionCode.Order_JuniorMax);

            // PICKSIM
            if (order.SimType == SimType.EMBEDDED)
            {
                // For eSIM orders the ICCID from the pick service replaces any ICCID sent in the
                // request, while other SIM types keep the request's ICCID. IsNewPool.Value throws
                // if the client's flag is null.
                var sim = await _pickEsimService.PickEsim(new PickESIMBody() { ProfileType = 1 }, client.IsNewPool.Value);
                order.ICCID = sim.PickESimResponseBody.ICCID;
                _logger.LogTrace("ICCID from pick eSIM for otoOrder: {iccid}", sim.PickESimResponseBody.ICCID);
            }

            // A generated id supplied in the request is used as is; otherwise a random id is
            // drawn.
            string otoOrderId = order.GeneratedOtoOrderId ?? await _rng.RandomId();
            var otoOrder = new OtoOrder(otoOrderId, clientId.Value, order, OrderType.JUNIOR);

            // The order is stored before the contract steps, so it stays in the repository even if
            // EContract_NotFound is thrown later.
            otoOrder = await _orderRepository.Add(otoOrder);
            _logger.LogInformation("OtoOrder entity created: {orddb}", otoOrder?.Id);
            _logger.LogInformation("Added otoOrder to db: {order}", JsonSerializer.Serialize(otoOrder));

            // A contract is reused only when it exists and belongs to this client. Otherwise a new
            // one is formed from the stored order's plan ids, with a missing id sent as 0, and its
            // MSISDN in national form.
            var eContract = await _eContractRepository.Find(order.EContractId);
            if (eContract == null || eContract.ClientId != clientId.Value)
            {
                _logger.LogInformation($"Econtract was null for order: {otoOrder.Id}, Re-Creating a new contract..");
                var econtractDTO = await _contractService.FormEContract(clientId.Value, language,
                    new Entities.API.Models.EContractModels.FormEContractRequest()
                    {
                        SelectedPlanId = otoOrder.SelectedPlanId.GetValueOrDefault(),
                        SecondaryPlanId = otoOrder.SecondaryPlanId.GetValueOrDefault(),
                        SelectedNumberCategory = otoOrder.NumberTier,
                        SelectedMsisdn = otoOrder.MSISDN.ToSaudiNationalNumber(),
                    });
                // The contract is loaded again by the returned id, so the entity can be updated
                // below.
                eContract = await _eContractRepository.Find(econtractDTO.Id);
                _logger.LogInformation($"Econtract was Re-Created for order: {otoOrder.Id}, with contract Id: {eContract?.Id}");
            }
            _logger.LogInformation("Econtract created: {cntr}", eContract?.Id);
            if (eContract == null)
                throw new KSAException(KSAExceptionCode.EContract_NotFound);

            // Links the contract back to the stored order, whether the contract was reused or
            // newly formed.
            eContract.AssociatedOrderId = otoOrder.Id;
            await _eContractRepository.Update(eContract);
            _logger.LogTrace("Order was associated to contract.");

            // A null nationality lookup leaves the MailChimp nationality null instead of failing.
            var nationality = await _nationalityService.Get(client.Nationality);
            // The communication email is sent unless it is blank or whitespace, in which case the
            // account email is used. The address is always sent empty.
            await _mailChimpService.OrderSimAddOrUpdateAsync(new SimOrderData()
            {
                Email = !string.IsNullOrWhiteSpace(client.CommunicationEmail)
                           ? client.CommunicationEmail
                           : client.Email,
                ContactNumber = client.PhoneNumber,
                Nationality = nationality?.NameEN,
                Address = "",
                BookedNumber = order.MSISDN
            });

            _logger.LogInformation("Completed create order: {order}", JsonSerializer.Serialize(otoOrder));

            // The new order is returned with empty address fields, in the same shape as the
            // existing-order path.
            return new SimOrderView(otoOrder, new RequestCustomer() { City = "", Address = "", District = "", PostCode = "" });
        }

        public async override Task CompleteOrder(ConfirmPaymentRequest request, int clientId, Payment paymentRecord, UnitOfWork uow, FullOrderDTO order, PaymentDetailsDTO paymentDetails, ServiceLanguage language)
        {
            // The number is taken from the client record and converted to national form, but it is
            // only used in the trace log.
            var client = await uow.ClientRepository.Find(clientId);
            var phoneNumber = client.PhoneNumber.ToSaudiNationalNumber();
            _logger.LogTrace("Will complete Junior order of client {client} for number {number}", client?.Id, phoneNumber);
            // The payment status is set through the instance repository, outside the unit of work,
            // using the payment record's associated order id.
            await _orderRepository.UpdateOrderPaymentStatus(paymentRecord.AssociatedOrderId, DeliveryPaymentStatus.COMPLETED);
            _logger.LogTrace("Update Junior Order Payment Status with Completed for {number}", paymentRecord.AssociatedOrderId);
            // SelectedPlanId.Value throws if the order has no selected plan. The plan is used only
            // for its offering id in the log record.
            var primaryPlan = await _primaryPlanRepository.Find(order.Base.SelectedPlanId.Value);
            _logger.LogTrace("Complete eSIM Junior order: {orderId}", order?.Base.Id);

            // The order is completed and committed before the log record is written, so a failure
            // while writing the log leaves the order completed.
            await uow.OrderRepository.CompleteOrder(order.Base);
            uow.Commit();
            try
            {
                // Parent and junior client ids are both clientId, and old and new offer ids are
                // both the plan's offering id. The NEW status makes this record count toward the
                // junior limit that CreateOrder checks.
                await _juniorBlueLogRepository.Add(new JuniorBlueLog()
                {
                    CreationDate = DateTime.UtcNow,
                    ModifyDate = DateTime.UtcNow,

                    JuniorClienId = clientId,
                    JuniorMsisdn = order.Base.MSISDN,

                    OtoOrderId = order.Base.Id,
                    NewOfferId = primaryPlan.OfferingId,
                    OldOfferId = primaryPlan.OfferingId,

                    ParentClienId = clientId,
                    ParentMsisdn = await _clientService.GetPhoneNumber(clientId),

                    Status = Entities.Enums.BlueFlowStatus.NEW,
                    Step = Entities.Enums.BlueAccountStep.JUNIOR_E_SIM_REVIEW,

                    SahredBenfitId = "",
                    SahredBenfitValue = "",
                });
            }
            catch (Exception)
            {
                // Only the order id is logged, not the exception; the bare throw then rethrows it
                // with its original stack trace.
                _logger.LogError("Error Creating eSIM Junior order: {orderId}", order?.Base.Id);
                throw;
            }
        }
    }
}

/*
 * Activates SIMs for onboarding orders: a Blue Junior SIM through the shared activation path, and
 * the extra SIMs hanging off a main order through one sales order each. Dependencies are resolved
 * once from the service provider when the service is built. Extra-SIM activation first loads the
 * client, the extra-SIM rows and their parent order, and fills in missing ICCIDs. It then runs the
 * individual check once per parent order. Each SIM is then ordered, marked Completed and
 * registered as a new client linked to the main client as a secondary line, and the first error
 * marked Failed stops the whole run.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Enums;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.ClientModels;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.API.Models.ExtraSimModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OfferModels;
using TorroRex.Entities.API.Models.OnboardingModels;
using TorroRex.Entities.API.Models.SecondaryLineModels;
using TorroRex.Entities.API.Models.SematiModels.IndividualService;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.InventoryServices;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Services.Contracts.Semati;
using TorroRex.Services.Strategies.Email;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models.OrderServices;
using Microsoft.AspNetCore.Http;
using RestSharp;
using TorroRex.Entities;
using TorroRex.Repositories.Repositories;
using TorroRex.Entities.API.Models.ITGModels;
using Hangfire;
using DocumentFormat.OpenXml.Bibliography;
using Inetlab.SMPP;
using TorroRex.Common;
using Microsoft.Extensions.Configuration;
using MultiSimDTO=TorroRex.Entities.API.Models.ExtraSimModels.MultiSimDTO;
using RequestNewSimModel=TorroRex.Entities.API.Models.SematiModels.IndividualService.RequestNewSimModel;


namespace TorroRex.Services.Services
{
    public partial class OnboardingService : BaseService, IOnboardingService
    {
        private readonly IHuaweiOrderService _orderService;

        private readonly IClientRepository _clientRepository;
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        private readonly IOtoOrderRepository _orderRepository;
        private readonly IExtraSimOtoOrderRepository _extraSimOrderRepository;
        private readonly IPaymentRepository _paymentRepository;
        private readonly IPickEsimService _pickEsimService;
        private readonly ISmsService _smsService;
        private readonly IEContractService _eContractService;

        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly ISecondaryPlanRepository _secondaryPlanRepository;

        private readonly INationalityRepository _nationalityRepository;
        private readonly IBlacklistedNationalIDRepository _blacklistedNationalIDRepository;
        private readonly ICustomerHuaweiService _customerHuaweiService;
        private readonly IIndividualService _individualService;

        private readonly ILogger<OnboardingService> _logger;

        private const int INVALID_NATIONALITY_CODE = -1;
        /// <summary>
        /// Return code that the extra-SIM flow maps to a SimSold error; with STATUS_IN_CORRECT it
        /// also triggers the single eSIM retry with a freshly picked ICCID.
        /// </summary>
        public const string RESOURCE_SOLD = "1231000178";
        /// <summary>
        /// Second return code handled by the eSIM retry; if it is still returned after the retry,
        /// the flow throws InValidStatus.
        /// </summary>
        public const string STATUS_IN_CORRECT = "1231000149";

        private readonly IChangeCustomerProfileService _changeCustomerProfileService;
        private readonly IAdjustService _adjustService;
        private readonly ICommitmentService _commitmentService;
        private readonly IClientService _clientService;
        private readonly IMailChimpService _mailChimpService;
        private readonly IClientAddressRepository _clientAddressRepository;
        protected readonly IRandomGeneratorService _rng;

        private readonly IGlobalSettingsService _globalSettingsService;
        private readonly IOfferService _offerService;
        private const string CustomerPending = "1211000471";

        private readonly IAccountHuaweiService _accountHuaweiService;
        private readonly IEmailSendingStrategy<UnblockNIDEmailData> _emailStrategy;
        private readonly ISimReplacementService _simReplacementService;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly IPlanReplacementRepository _planReplacementRepository;
        private readonly IUtilityHuaweiService _utilityHuaweiService;
        private readonly IAcquisitionPromoCodeLogRepository _PromoLogRepository;
        private readonly IAcquisitionPromoCodeOffersRepository _PromoOffersRepository;
        private readonly IAcquisitionPromoCodeRepository _PromoRepository;

        private readonly IAcquisitionPromoCodeService _PromoLogService;
        private readonly IReferralCodeLogRepository _referralLogRepository;
        private readonly IReferralCodeLogService _ReferralCodeLogService;
        private readonly IPickedNumberValidatorService _pickedNumberValidatorService;
        private readonly IClientReferralCodeInfoRepository _clientReferralCode;
        private readonly IReferralCodeOffersRepository _referralOffer;
        private readonly IITGService _iTGService;
        private const string NATIONALITY_KEY = "Nationality:get-all#";
        private readonly IAlhilaService _prirenoervice;
        private readonly IJuniorBlueLogRepository _juniorBlueLogRepository;
        private readonly IClientReferralCodeInfoService _clientReferralcodeService;
        private readonly ISecondaryLineService _secondaryLineService;
        private readonly IExtraSimOtoOrderRepository _extraSimOtoOrder;
        private readonly IOtoOrderRepository _otoOrderRepository;
        private readonly IPromoCodeRepository _batchPromoCodeRepository;
        private readonly IPromoCodeBatchRepository _batchRepository;
        private readonly IPromoCodeBatchPlanRepository _batchPlanRepository;
        private readonly IPromoCodePoolRepository _poolRepository;
        private readonly IPromoCodePoolPlanRepository _poolPlanRepository;
        private const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";
        /// <summary>
        /// Each dependency is pulled from the service provider through its extension getter rather
        /// than injected one by one; the provider and memory cache also go to the base service.
        /// </summary>
        public OnboardingService(IServiceProvider serviceProvider, IMemoryCache memoryCache)
            : base(serviceProvider, memoryCache)
        {
            _orderService = serviceProvider.GetOrderHuaweiService();
            _clientRepository = serviceProvider.GetClientRepository();
            _clientMsisdnRepository = serviceProvider.GetClientMsisdnRepository();
            _orderRepository = serviceProvider.GetOtoOrderRepository();
            _extraSimOrderRepository = serviceProvider.GetExtraSimOtoOrderRepository();
            _paymentRepository = serviceProvider.GetPaymentRepository();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _secondaryPlanRepository = serviceProvider.GetSecondaryPlanRepository();
            _smsService = serviceProvider.GetSmsService();
            _eContractService = serviceProvider.GetEContractService();
            _logger = serviceProvider.GetRequiredService<ILogger<OnboardingService>>();
            _nationalityRepository = serviceProvider.GetNationalityRepository();
            _blacklistedNationalIDRepository = serviceProvider.GetBlacklistedNationalIDRepository();
            _customerHuaweiService = serviceProvider.GetCustomerHuaweiService();
            _individualService = serviceProvider.GetIndividualSematiService();
            _pickEsimService = serviceProvider.GetPickEsimService();
            _changeCustomerProfileService = serviceProvider.GetChangeCustomerProfileService();
            _adjustService = serviceProvider.GetAdjustService();
            _commitmentService = serviceProvider.GetCommitmentService();
            _mailChimpService = serviceProvider.GetMailChimpService();
            _clientAddressRepository = serviceProvider.GetClientAddressRepository();
            _clientService = serviceProvider.GetClientService();
            _globalSettingsService = serviceProvider.GetGlobalSettingsService();
            _rng = serviceProvider.GetRequiredService<IRandomGeneratorService>();
            _offerService = serviceProvider.GetOfferService();
            _accountHuaweiService = serviceProvider.GetAccountHuaweiService();
            _simReplacementService = serviceProvider.GetSimReplacementService();
            _emailStrategy = serviceProvider.GetUnblockNIDEmailEmailStrategy();
            _offeringHuaweiService = serviceProvider.GetOfferingHuaweiService();
            _planReplacementRepository = serviceProvider.GetPlanReplacementRepository();
            _utilityHuaweiService = serviceProvider.GetUtilityHuaweiService();
            _PromoLogRepository = serviceProvider.GetAcquisitionPromoCodeLogRepository();
            _PromoRepository = serviceProvider.GetAcquisitionPromoCodeRepository();
            _PromoOffersRepository = serviceProvider.GetAcquisitionPromoCodeOffersRepository();
            _PromoLogService = serviceProvider.GetAcquisitionPromoCodeService();
            _referralLogRepository = serviceProvider.GetReferralCodeLogRepository();
            _ReferralCodeLogService = serviceProvider.GetReferralCodeLogService();
            _pickedNumberValidatorService = serviceProvider.GetPickedNumberValidatorService();
            _clientReferralCode = serviceProvider.GetClientReferralCodeInfoRepository();
            _referralOffer = serviceProvider.GetReferralCodeOffersRepository();
            _iTGService = serviceProvider.GetITGService();
            _prirenoervice = serviceProvider.GetAlhilaferService();
            _juniorBlueLogRepository = serviceProvider.GetJuniorBlueLogRepository();
            _clientReferralcodeService = serviceProvider.GetClientReferralCodeInfoService();
            _secondaryLineService = serviceProvider.GetSecondaryLineService();
            _extraSimOtoOrder = serviceProvider.GetExtraSimOtoOrderRepository();
            _otoOrderRepository = serviceProvider.GetOtoOrderRepository();
            _batchPromoCodeRepository = serviceProvider.GetPromoCodeRepository();
            _batchRepository = serviceProvider.GetPromoCodeBatchRepository();
            _batchPlanRepository = serviceProvider.GetPromoCodeBatchPlanRepository();
            _poolRepository = serviceProvider.GetPromoCodePoolRepository();
            _poolPlanRepository = serviceProvider.GetPromoCodePoolPlanRepository();
        }


        
        /// <summary>
        /// Copies only the token, the ICCID list and the order id into a general activation
        /// request, then delegates to ActivateSim with OrderType.BlueJunior so the shared path
        /// handles the rest.
        /// </summary>
        public async Task<SimActivationResponseDTO> ActivateBlueJuniorSim(SimBlueJuniorActivationRequest request,
              int clientId, IndividualServiceExceptionFlag exceptionFlag = IndividualServiceExceptionFlag.CRMCheck,
              ServiceLanguage language = ServiceLanguage.En)
        {
            var result = await ActivateSim(new SimActivationRequest
            {
                IAMToken = request.IAMToken,
                ICCID = request.ICCID,
                OrderId = request.OrderId
            }, clientId, exceptionFlag, OrderType.BlueJunior, language);

            return result;
        }

        /// <summary>
        /// Activates every extra SIM of one parent order in sequence and returns the external order
        /// ids collected on the way; any KSAException on a SIM stops the loop, leaving earlier SIMs
        /// Completed.
        /// </summary>
        public async Task<ExtraSimActivationResponseDTO> ActivateExtraSim(SimActivationRequest request,
             int clientId, IndividualServiceExceptionFlag exceptionFlag = IndividualServiceExceptionFlag.CRMCheck,
             ServiceLanguage language = ServiceLanguage.En)
        {
            _logger.LogTrace($"activating extra SIM order with ID: {request.OrderId} ..");
            // When activation is switched off in configuration, the method throws before anything
            // is read or written.
            if (!_config.General.EnableActivation)
                throw new KSAException(KSAExceptionCode.Activation.ActivationServicesAreTemporarilyUnavailable);


            var client = await _clientRepository.Find(clientId);            
            // The caller's language is replaced by the client's stored language, so every later
            // call and message uses the client's setting.
            language = client.Language;
            // Extra-SIM rows are found by the parent order id; an empty result is reported the
            // same way as a missing parent order.
            var extraSimOrders = (await _extraSimOrderRepository.FindByOtoOrderId(request.OrderId.Value)).ToList();
            if (extraSimOrders == null || !extraSimOrders.Any())
                throw new KSAException(KSAExceptionCode.Order.OrderNotFound);

            // The parent order carries the main line's MSISDN and selected plan, which the
            // following steps need.
            var order = await _orderRepository.Find(request.OrderId.Value);
            if (order == null)
                throw new KSAException(KSAExceptionCode.Order.OrderNotFound);

            // Gives the main line's plan payment type for the individual check and its MSISDN for
            // the account lookup below.
            var extraSimInfo = await _clientService.GetAllowedExtraSimInfo(clientId, order.MSISDN.RemoveCountryCode(), language);

            // FirstOrDefault yields null when no cached nationality matches the client's id, and
            // that null is passed on as is.
            var nationality = (await GetCachedNationalities()).FirstOrDefault(c => c.Id == client.Nationality);

            // ICCIDs already stored on any extra-SIM row are dropped from the request so they are
            // not handed out twice; e.g. rows ["111", null, null] and request ["111","222","333"]
            // leave ["222","333"].
            if (extraSimOrders.Any(x => !string.IsNullOrEmpty(x?.ICCID)))
                request?.ICCID?.RemoveAll(x => extraSimOrders.Select(e => e.ICCID).Contains(x));

            // Rows without an ICCID take the remaining request ICCIDs in list order; continuing
            // the example, the second row gets "222" and the third "333". The request must carry
            // one unused ICCID for each such row.
            var iccidIndex = 0;
            for (int i = 0; i < extraSimOrders.Count; i++)
            {
                if (string.IsNullOrEmpty(extraSimOrders[i].ICCID))
                    extraSimOrders[i].ICCID = request.ICCID[iccidIndex++];
            }


            // The individual check runs once per parent order and covers all its SIMs in one
            // request, with eSIM rows flagged by SimType.
            if (!order.IndividualCheckComplete)
            {
               
                    await _individualService.RequestNewSIM(new RequestNewSimModel()
                    {
                        ExceptionFlag = exceptionFlag,
                        IAMToken = request.IAMToken,
                        OrderId = order.Id,
                        SimList = extraSimOrders.Select(x => new SimInfo(null, x.ICCID, x.SimType == SimType.eSim)).ToList(),
                        MSISDN = order.MSISDN,
                        SubscriptionType = extraSimInfo.MainSimInfo.PrimaryPlan.PaymentType,
                    }, nationality, client, order, language, extraSimOrders);

                    // The flag is set and saved right after the check, so a repeated activation of
                    // the same order skips it.
                    SetIndividualCheck(order, true);
                    await _orderRepository.Update(order);
                
            }

            // GetValueOrDefault turns a missing selection into id 0; a missing plan is logged and
            // activation continues with a null plan in the sales requests.
            var multiSimPrimaryPlan = await _primaryPlanRepository.Find(order.SelectedPlanId.GetValueOrDefault());
            if (multiSimPrimaryPlan == null)
                _logger.LogError("Multi-Sim primary plan is missing");

            // Holds one external order id per SIM that completes, in the order the rows were
            // processed.
            var huaweiOrderIds = new List<string>();

            foreach (var extraSimOrder in extraSimOrders)
            {
                try
                {
                    // An existing external id is kept, so retrying a SIM reuses the id it was
                    // first given instead of drawing a new random one.
                    extraSimOrder.ExternalOrderId = string.IsNullOrEmpty(extraSimOrder.ExternalOrderId) ? await _rng.RandomId() : extraSimOrder.ExternalOrderId;

                    // The account key is looked up by the main line's MSISDN only when the client
                    // has none; it is saved on the client, so later rows in this loop skip the
                    // lookup.
                    if (string.IsNullOrWhiteSpace(client.HuaweiAccountId))
                    {
                        var huaweiInfo = await _accountHuaweiService.QueryAccountInformation(extraSimInfo.MainSimInfo.MSISDN.RemoveCountryCode());
                        client.HuaweiAccountId = huaweiInfo.AccountKey;

                        await _clientRepository.Update(client);
                    }

                    CreateSaleOrderRspMsg response = null;
                    // Return codes that the eSIM path treats as an unusable ICCID rather than as a
                    // plain failure.
                    var errorsHandled = new List<string>() { RESOURCE_SOLD, STATUS_IN_CORRECT };

                    // The sales request is built from the client, nationality, this row's ICCID,
                    // the parent order and the multi-SIM plan.
                    var activateExtraSimsOrder = new CreateSaleOrderRequest(client, nationality, extraSimOrder.ICCID, extraSimOrder, order, multiSimPrimaryPlan, _config);

                    // Physical and eSIM rows go to different ordering services; the physical call
                    // also passes the client's IsNewPool value, which must be set.
                    if (extraSimOrder.SimType == SimType.Physical)
                    {
                        response = await _orderService.CreateMultiSimSalesOrder(activateExtraSimsOrder, client.HuaweiAccountId, client.IsNewPool.Value);
                    }
                    else if (extraSimOrder.SimType == SimType.eSim)
                    {
                        // The eSIM path gets exactly one retry: when the first attempt returns a
                        // handled code, a new eSIM is picked and the order is sent again.
                        response = await _pickEsimService.CreateMultiSimSalesOrder(activateExtraSimsOrder, client.HuaweiAccountId);

                        //retry create sale order with new iccid if the iccid is used.
                        if (errorsHandled.Contains(response.RspHeader.ReturnCode))
                        {
                            var pickEsim = await _pickEsimService.PickEsim(new PickESIMBody { ProfileType = (int)SimType.eSim }, true);
                            extraSimOrder.ICCID = pickEsim.PickESimResponseBody.ICCID;
                            _logger.LogTrace("Get new ICCID from pick eSIM for onboarding activate sim : {iccid}", pickEsim.PickESimResponseBody.ICCID);
                            // The new ICCID is saved on the row before the retry so the stored
                            // value matches what is sent, even if the retry fails.
                            await _extraSimOrderRepository.Update(extraSimOrder);

                            // The already-built request is patched with the new ICCID instead of
                            // being rebuilt, keeping every other field from the first attempt.
                            activateExtraSimsOrder.OrderItem.Subscriber.Information.ICCID = extraSimOrder.ICCID;

                            response = await _pickEsimService.CreateMultiSimSalesOrder(activateExtraSimsOrder, client.HuaweiAccountId);
                        }

                        // A null response after the attempts is reported as a failed eSIM sale
                        // order.
                        if (response == null)
                            throw new KSAException(KSAExceptionCode.Huawei.EsimFailedToCreateSaleOrder);

                        // A handled code that survives the retry is turned into a specific error:
                        // RESOURCE_SOLD becomes SimSold, the other handled code becomes
                        // InValidStatus.
                        if (errorsHandled.Contains(response.RspHeader.ReturnCode))
                        {
                            if (response.RspHeader.ReturnCode == RESOURCE_SOLD)
                                throw new KSAException(KSAExceptionCode.Huawei.SimSold);
                            else
                                throw new KSAException(KSAExceptionCode.Huawei.InValidStatus);
                        }
                    }

                    // Reached for both SIM types; the row is marked Completed and saved before the
                    // extra MSISDN is registered as a client.
                    huaweiOrderIds.Add(response.OrderId);
                    extraSimOrder.ActivationStatus = SimActivationStatus.Completed;
                    await _extraSimOrderRepository.Update(extraSimOrder);
                    // The extra SIM's MSISDN is registered as a client of its own, whose id
                    // becomes the secondary line's owner below.
                    var newClient = await _clientService.AddNewClient(extraSimOrder.Msisdn);

                    // The nickname defaults to the MSISDN itself, since the order carries no other
                    // label.
                    var addSecLineRequest = new SecondaryLineRequest
                    {
                        MSISDN = extraSimOrder.Msisdn,
                        NickName = extraSimOrder.Msisdn,
                    };

                    // Links the new client's line to the main client, so the extra SIM shows up as
                    // a secondary line of the account that ordered it.
                    await _secondaryLineService.AddSecondaryLine(newClient.ClientId, clientId, addSecLineRequest);
                    _logger.LogTrace($"Successfully activated extra SIM order with ID: {extraSimOrder.Id}.");
                }
                catch (KSAException ex)
                {
                    // Only KSAException is caught: the row is marked Failed and saved, then the
                    // exception is rethrown, so later rows are not attempted. Other exception
                    // types leave the row's status unchanged.
                    _logger.LogError(ex, $"Failed to activate extra SIM order with ID: {extraSimOrder.Id}.");
                    extraSimOrder.ActivationStatus = SimActivationStatus.Failed;
                    await _extraSimOrderRepository.Update(extraSimOrder);
                    throw ex;
                }
            }

            // Reaching this point means every row went through the loop without a KSAException,
            // which is why ActivationSuccessfull is set to true unconditionally.
            return new ExtraSimActivationResponseDTO {
                OrderId = order.Id,
                HuaweiOrderIds = huaweiOrderIds,
                ActivationSuccessfull = true
            };
        }
    }
}

/*
 * Activates the SIM cards of one onboarding order for a client, from validation through the
 * backend sale order to notifying the client. ActivateSim first checks the activation flag, the
 * client, the order, the plan against the SIM type, the blacklist and the ICCID list, then fills
 * missing ICCIDs on the primary order and its extra-SIM orders from the request. It turns any
 * promo or referral code into a secondary plan, a discount percentage and reward data, runs the
 * one-time individual-service check, and builds a single sale order request. Physical SIMs get one
 * sale order call, while eSIMs get waits and fresh ICCIDs when listed return codes come back.
 * Failures in the sale stage can cancel the reserved mobile number; success stamps and completes
 * the order and then notifies the client, with notification errors only logged.
 */
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Common.Helpers;
using TorroRex.Entities.API.Models.CommitmentModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OnboardingModels;
using TorroRex.Entities.API.Models.SecondaryLineModels;
using TorroRex.Entities.API.Models.SematiModels.IndividualService;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.OrderServices;
using TorroRex.Entities.Database.Models.Semati.IndividualService;
using TorroRex.Entities.Enums;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace TorroRex.Services.Services        
{
    public partial class OnboardingService : BaseService, IOnboardingService
    {
        /// <summary>
        /// Returns the backend sale order id of the primary SIM on success; every failure leaves by
        /// exception, since the returned flag is only ever set to true.
        /// </summary>
        public async Task<SimActivationResponseDTO> ActivateSim(SimActivationRequest request, int clientId, IndividualServiceExceptionFlag exceptionFlag, OrderType orderType, ServiceLanguage language)
        {
            // Logs just the order id and ICCID list rather than the whole request, which also
            // carries the tokens passed on to the individual-service check.
            _logger.LogInformation("Activate-sim with request: {request}", JsonSerializer.Serialize(new { OrderId = request?.OrderId, ICCID = request?.ICCID }));
            // Activation can be switched off globally in configuration; when it is off, nothing is
            // read or written.
            if (!_config.General.EnableActivation)
                throw new KSAException(KSAExceptionCode.Activation.Activation_is_disabled);

            // Blank and whitespace-only entries are dropped so they count neither in the duplicate
            // check nor in ICCID assignment; for example ["A", " ", "B"] becomes ["A", "B"]. A
            // null or empty list is kept as it is.
            request.ICCID = request?.ICCID != null && request.ICCID.Any()
                            ? request.ICCID.Where(iccid => !string.IsNullOrWhiteSpace(iccid)).ToList()
                            : request.ICCID;

            Client client = await _clientRepository.Find(clientId);
            if (client == null)
                throw new KSAException(KSAExceptionCode.Client.Client_Not_Found);

            // The language argument is overwritten with the client's stored language, so the
            // commitment lookup, individual check, applied-code logs, PDF and notification below
            // all use the stored value.
            language = client.Language;

            // The repository receives the request's order id together with the client and order
            // type; ValidateOrder must accept the result before anything else reads it.
            OtoOrder order = await _orderRepository.FindByIdOrGetLatestOrder(request.OrderId, clientId, orderType);

            await ValidateOrder(order);

            // Matches the client's numeric nationality against the cached list; no match is
            // tolerated here and only rejected inside the individual-check branch, while the
            // possibly null value still goes to the customer-id lookup and the sale order request.
            var nationalities = await GetCachedNationalities();
            Nationality nationalitySemati = nationalities.FirstOrDefault(x => x.CodeHuawei == client.Nationality);

            // SelectedPlanId is read with .Value, so the order must carry a selected plan; an
            // unknown plan id raises Plan_Not_Found.
            PrimaryPlan primaryPlan = await _primaryPlanRepository.Find(order.SelectedPlanId.Value) ?? throw new KSAException(KSAExceptionCode.Plan.Plan_Not_Found);

            // A physical order on an eSIM plan, or an eSIM order on a plan without eSIM, is a
            // mismatch, but it is rejected only for new-user plans that are not zero packages;
            // every other plan continues despite it.
            if ((order.SimType == SimType.Physical && primaryPlan.HasESim) ||
                (order.SimType == SimType.ESim && !primaryPlan.HasESim))
            {
                if (primaryPlan.IsNewUserPlan && !primaryPlan.IsZeroPackage)
                    throw new KSAException(KSAExceptionCode.Plan.Selected_plan_doesnt_match_the_simtype);
            }

            // blakclisted ID
            if (await _blacklistedNationalIDRepository.IsBlackListed(client.NationalityId))
                throw new KSAException(KSAExceptionCode.BlacklistedNationalID.IDBlacklisted);

            // every ICCID may only be sent once
            if (request?.ICCID != null && request.ICCID.Any() && request.ICCID.GroupBy(x => x).Any(x => x.Skip(1).Any()))
            {
                // GroupBy with Skip(1) finds any value present more than once: ["A", "B", "A"]
                // groups A with two entries, so Skip(1).Any() is true and the request is refused.
                throw new KSAException(KSAExceptionCode.Activation.invalid_iccid_count);
            }

            // A request without ICCIDs is accepted only when the primary order already has one;
            // extra SIMs that lack ICCIDs are not checked here.
            if (string.IsNullOrEmpty(order.ICCID) && (request.ICCID == null || !request.ICCID.Any()))
            {
                throw new KSAException(KSAExceptionCode.Activation.iccid_mustbe_sent_if_empty_in_primary_order);
            }

            // The extra-SIM orders are materialized into a list so the index-based assignment
            // below and the later updates act on the same objects.
            var extraSimsOrder = (await _extraSimOrderRepository.FindByOtoOrderId(order.Id)).ToList();

            // Assign ICCID
            if ((!string.IsNullOrEmpty(order.ICCID)) && request.ICCID != null)
            {
                // remove primary iccid if order already has a value to not pick a new iccid from the pool
                request?.ICCID?.RemoveAll(iccid => iccid == order.ICCID);
            }

            // Together with the step above, this strips ICCIDs already stored on the order or its
            // extra SIMs, so only new values remain to fill empty slots; for example order ICCID X
            // with request [X, A] leaves [A].
            if (extraSimsOrder.Any(x => !string.IsNullOrEmpty(x?.ICCID)) && request.ICCID != null)
            {
                // remove extra sim iccids if order already has a value to not pick a new iccid from the pool
                request?.ICCID?.RemoveAll(iccid => extraSimsOrder.Any(x => x.ICCID == iccid));
            }

            // Runs when the primary or at least one extra SIM still lacks an ICCID. Extra SIMs are
            // filled first, in list order, from request index 0 upward, and the primary then takes
            // the last request value; request [A, B, C] with two empty extras and an empty primary
            // gives extras A and B and primary C.
            if (string.IsNullOrEmpty(order.ICCID) || extraSimsOrder.Any(x => string.IsNullOrEmpty(x?.ICCID)))
            {
                // primary ICCID empty
                // OR
                // one or mroe from extra sims empty
                if (extraSimsOrder != null && extraSimsOrder.Any())
                {
                    // assign order from list iccid sent in request
                    for (int i = 0, j = 0; i < extraSimsOrder.Count; i++)
                    {
                        if (string.IsNullOrEmpty(extraSimsOrder[i].ICCID))
                        {
                            // j advances only when an empty slot is filled, so extras that already
                            // hold an ICCID use no request value; a null request list leaves the
                            // slot null.
                            extraSimsOrder[i].ICCID = request.ICCID?[j++];
                        }
                    }
                }

                // LastOrDefault yields null when the removals above emptied the list, leaving the
                // primary without an ICCID.
                if (string.IsNullOrEmpty(order.ICCID))
                {
                    // assign last item from iccids sent in request to the primary order
                    order.ICCID = request.ICCID?.LastOrDefault();
                }
            }

            // These logs show the ICCIDs as assigned in memory; nothing has been saved yet.
            _logger.LogInformation("Order after ICCID check: {order}", JsonSerializer.Serialize(order));
            _logger.LogInformation("Extra-Order after ICCID check: {extraOrder}", JsonSerializer.Serialize(extraSimsOrder));

            // A missing secondary plan id is looked up as 0; a discount below can replace this
            // plan with one that carries only a discounted offering id.
            var secondaryPlan = await _secondaryPlanRepository.Find(order.SecondaryPlanId ?? 0);

            // These stay null unless a junior-enabled blue plan or a referral code sets them; all
            // of them go into the sale order request.
            string referrerMsisdn = null, huaweiFNFId = null, mgmRewardItemId = null;
            string promoCode = "";
            // Stays 0 unless a discount is found, and 0 leaves both the down payment and the plan
            // price undiscounted later on.
            int discountPercentage = 0;

            if (primaryPlan.IsBlue && primaryPlan.AllowedJuniorCount > 0)
            {
                // Blue plans that allow at least one junior line carry the configured FNF offering
                // id into the sale order.
                huaweiFNFId = _config.Huawei.FNFOfferingId;
            }

            (int discountType, dynamic discountCode) = await OrderHasDiscountCode(order.Id);
            // Type 1 is read as a promo code and type 2 as a referral code; discountCode is
            // dynamic, so its PromoCode and RefferalCode members are bound at run time.
            if (discountType == 1 && discountCode != null)
            {
                promoCode = discountCode.PromoCode;

                // A promo code is looked up among batch codes first and only when absent there
                // among pool codes, so a batch match decides the discount.
                var batchPromoCode = await _batchPromoCodeRepository.GetByCode(discountCode.PromoCode);
                if (batchPromoCode != null)
                {
                    var batch = await _batchRepository.GetById(batchPromoCode.BatchId);
                    PromoCodeBatchPlan planLinkToBatch = await _batchPlanRepository.GetByBatchAndPlan(batchPromoCode.BatchId, primaryPlan.OfferingId, PromoCodePlanType.Offering);
                    // Only a plan link with a discounted offering id changes anything: the
                    // secondary plan becomes that offering and the percentage comes from the link,
                    // or from the batch default when the link's value is 0 or less.
                    if (planLinkToBatch != null && !string.IsNullOrEmpty(planLinkToBatch.DiscountedOfferId))
                    {
                        secondaryPlan = new SecondaryPlan { OfferingId = planLinkToBatch.DiscountedOfferId };

                        // Example: link percentage 0 and batch default 15 give 15, while link 0
                        // with no batch record gives 0; the int cast truncates any fraction.
                        discountPercentage = (int)(planLinkToBatch.DiscountPercentage > 0 ? planLinkToBatch.DiscountPercentage : batch?.DefaultDiscountPercentage ?? 0);
                    }
                }
                else
                {
                    var poolPromoCode = await _poolRepository.GetByCode(discountCode.PromoCode);
                    if (poolPromoCode != null)
                    {
                        PromoCodePoolPlan planLinkToPool = await _poolPlanRepository.GetByPoolAndPlan(poolPromoCode.Id, primaryPlan.OfferingId, PromoCodePlanType.Offering);
                        if (planLinkToPool != null && !string.IsNullOrEmpty(planLinkToPool.DiscountedOfferId))
                        {
                            secondaryPlan = new SecondaryPlan { OfferingId = planLinkToPool.DiscountedOfferId };

                            // Same rule as the batch branch, except the pool's own default is used
                            // directly because the pool record was just found.
                            discountPercentage = (int)(planLinkToPool.DiscountPercentage > 0 ? planLinkToPool.DiscountPercentage : poolPromoCode.DefaultDiscountPercentage);
                        }
                    }
                }
            }
            else if (discountType == 2 && discountCode != null)
            {
                // The referral code is kept in promoCode as well, and the applied-code logging
                // later tells it apart by the configured referral prefix.
                promoCode = discountCode.RefferalCode;

                var issuer = await _clientMsisdnRepository.GetClientByReferralCode(discountCode.RefferalCode);
                if (issuer == null)
                {
                    // An unknown referral code aborts the activation before anything is sent to
                    // the backend.
                    throw new KSAException(KSAExceptionCode.Client.ReferralCode_Not_Found);
                }

                referrerMsisdn = issuer.PhoneNumber;

                // The referrer's current primary offering is queried live and matched against the
                // cached primary plans; an offering missing from the cache is rejected.
                var MgmServiceNumberPrimaryOffer = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(issuer.PhoneNumber);

                PrimaryPlan issuerPrimaryPlan = (await GetCachedPrimaryPlans()).Where(x => x.OfferingId == MgmServiceNumberPrimaryOffer.OfferingId).FirstOrDefault();
                if (issuerPrimaryPlan == null)
                    throw new KSAException(KSAExceptionCode.Offer.Primary_offer_not_found);

                // The referral secondary plan is prepared from the referrer's number and both
                // plans, and it replaces any secondary plan loaded earlier.
                secondaryPlan = await _utilityHuaweiService.PrepareMGMSecondaryPlanRequest(issuer.PhoneNumber, primaryPlan, issuerPrimaryPlan);

                // The reward item follows the referrer's plan: prepaid gets the prepaid item, any
                // other payment type the postpaid one.
                mgmRewardItemId = issuerPrimaryPlan.PaymentType == PaymentType.Prepaid
                    ? _config.MGMConfig.PrepaidRewardItemId
                    : _config.MGMConfig.PostpaidRewardItemId;

                discountPercentage = await _clientReferralcodeService.GetDiscountPercentage(issuer.PhoneNumber, primaryPlan.OfferingId);
            }

            // The individual-service check runs once per order: SetIndividualCheck marks it done,
            // so a repeated activation call goes straight to the sale stage. The order and
            // extra-SIM updates in this block are also where the ICCIDs assigned above are saved.
            if (!order.IndividualCheckComplete)
            {
                _logger.LogInformation("::Start create Customer in semati");

                // A nationality of -1, or one missing from the cached list, cannot be sent to the
                // individual service.
                if (nationalitySemati is null || client.Nationality == -1)
                    throw new KSAException(KSAExceptionCode.Client.NotFound_CurrentNationality_InList);

                // The primary SIM is listed first, then each extra SIM in order, each flagged as
                // eSIM from its own SimType.
                List<SimInfo> simInfoList = new()
                                            {
                                                 new SimInfo(id: null, iccid: order.ICCID, isESimProfile: order.SimType == SimType.ESim)
                                            };
                // add the iccids from ExtraSims if there is more than the primary sim
                simInfoList.AddRange(extraSimsOrder?.Select(x=> new SimInfo(id: null, iccid: x?.ICCID, isESimProfile: x.SimType == SimType.ESim)));

                IndividualServiceResponse individualServiceResponse = null;

                // The two filtered catches translate specific codes depending on configuration
                // flags; any other KSAException, including those codes when their flag conditions
                // do not hold, reaches the last catch, which logs it and rethrows it unchanged.
                try
                {
                    // CheckIfAbleToGetNewNumber in semati indv component 
                    individualServiceResponse = await _individualService.CheckIfAbleToGetNewNumber(
                    new QueryNewMobileNumberModel()
                    {
                        IAMToken = request.IAMToken,
                        AbsherToken = request.AbsherToken,
                        ExceptionFlag = exceptionFlag,
                        OrderId = order.Id,
                        SimList = simInfoList,
                        MSISDN = order.MSISDN,
                        SubscriptionType=primaryPlan.PaymentType
                    }, nationalitySemati, client, order, language);
                }
                catch (KSAException kex) when (kex.Code is KSAExceptionCode.Semati.Semati_CanTransferNumberModelIsEmpty && !_config.DisabledServices.IsUnpickedNumberDisabled)
                {
                    // The empty transfer-model code becomes the unpicked-number error unless that
                    // handling is disabled in configuration.
                    throw new KSAException(KSAExceptionCode.Semati.Semati_UnPickedNumber_Error);
                }
                catch (KSAException kex) when (kex.Code is KSAExceptionCode.Semati.Semati_Nationality_Is_Not_Supported && _config.DisabledServices.IsCorrectNationalityDisabled)
                {
                    // When the correct-nationality service is disabled, the
                    // unsupported-nationality code is replaced by a general error.
                    throw new KSAException(KSAExceptionCode.General.General_Error_Occurred);
                }
                catch (KSAException kex)
                {
                    _logger.LogError(kex, "Error while calling onboarding Check If Able To Transfer Number");
                    throw;
                }

                // Personal data returned by the check overwrites the client's fields before the
                // client is saved.
                UpdateClientPersonalData(client, individualServiceResponse.Person);
                SetIndividualCheck(order, true);

                await _clientRepository.Update(client);

                // LastActivationDate marks this attempt; ActivationDateTime is set only after a
                // successful sale.
                order.LastActivationDate = DateTime.UtcNow;
                await _orderRepository.Update(order);

                // Each extra-SIM order is saved separately, storing the ICCIDs assigned to it
                // above.
                foreach (var oc in extraSimsOrder)
                {
                    await _extraSimOrderRepository.Update(oc);
                }

                _logger.LogInformation("Order after update: {order}", JsonSerializer.Serialize(order));
                _logger.LogInformation("Extra-Order after update: {extraOrder}", JsonSerializer.Serialize(extraSimsOrder));
            }

            // "-1" stays the value handed to CancelMobileNumber until the primary sale order id is
            // read, which happens only after the extra SIMs are activated.
            string newMobileNumResponse = "-1";

            try
            {
                // A customer id is fetched only when the client has none, and it is saved at once;
                // a successful sale order response later overwrites it.
                if (string.IsNullOrWhiteSpace(client.HuaweiCustomerId))
                {
                    client.HuaweiCustomerId = await GetHuaweiCustomerId(client.NationalityId, nationalitySemati);
                    await _clientRepository.Update(client);
                }

                var globalSettings = await _globalSettingsService.GetSettings();

                // The fee of the primary offering is the base for the down payment and, when the
                // plan asks for it, the initial balance.
                decimal iccidDownPayment = await _utilityHuaweiService.CalculatePlanFees(primaryPlan.OfferingId, null);

                if (discountPercentage > 0)
                {
                    // Math.Floor rounds the discounted amount down to a whole unit, so 92.4
                    // becomes 92.
                    iccidDownPayment = Math.Floor(iccidDownPayment.ApplyDiscount(discountPercentage));
                }

                // The initial balance is the discounted down payment only when the plan sends one
                // and the service is not disabled; otherwise it is 0.
                var initialBalance = primaryPlan.SendInitialBalance && !_config.DisabledServices.IsSendInitialBalanceDisabled ? iccidDownPayment : 0;

                if (discountPercentage > 0)
                {
                    // Price is changed on this in-memory plan object, so the fallback below and
                    // the sale order request both see the discounted price.
                    primaryPlan.Price = Math.Floor(primaryPlan.Price.ApplyDiscount(discountPercentage));
                }

                // Fallback for blue prepaid or real-hybrid plans without a balance yet: the
                // already discounted plan price, converted with the VAT setting.
                if (initialBalance == 0 && primaryPlan.IsBlue)
                {
                    if (primaryPlan.PaymentType == PaymentType.Prepaid || primaryPlan.IsRealHybrid)
                        initialBalance = (decimal)primaryPlan.Price.ConvertToHuaweiPrice(globalSettings[SettingsType.VAT]);
                }

                // The request bundles the client, order, plan and every discount and reward value
                // resolved above; the eSIM retries later change only its ICCID.
                var createSaleOrderRequest = new CreateSaleOrderRequest(client,
                    nationalitySemati,
                    request,
                    order,
                    primaryPlan,
                    _config,
                    globalSettings,
                    initialBalance,
                    referrerMsisdn,
                    huaweiFNFId,
                    mgmRewardItemId,
                    secondaryPlan);

                // The eSIM email goes out as a customer property when the primary or any extra SIM
                // is an eSIM and a customer id exists.
                if ((order.SimType == SimType.ESim || (extraSimsOrder.Any() && extraSimsOrder.Select(x => x?.SimType).Contains(SimType.ESim)))
                    && !string.IsNullOrEmpty(client.HuaweiCustomerId))
                {
                    try
                    {
                        var changeCustomerRequest = new CustomerInfo
                        {
                            CustomerId = client.HuaweiCustomerId,
                            additionalProperty = new AdditionalPropertyDTO
                            {
                                Code = "esim_email",
                                Value = order.ESimEmail
                            }
                        };

                        var customerChangeResponse = await _changeCustomerProfileService.ChangeCustomerInfo(changeCustomerRequest);

                        // The 10-second pause runs only after a successful profile change, before
                        // any sale order is created.
                        await Task.Delay(10000);
                    }
                    catch (KSAException kex) when (kex.Code is KSAExceptionCode.Huawei.Huawei_No_Data_Modified)
                    {
                        // Log and continue for this specific Huawei exception
                        _logger.LogError(kex, "Error @ChangeCustomerInfo: NoDataModified when activating-sim with orderId: {order}", order.Id);
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is logged and rethrown into the outer catches, which
                        // decide whether the number is cancelled.
                        _logger.LogError(ex, "Error from Huawei occurred @ChangeCustomerInfo when activating-sim with orderId: {order}", order.Id);
                        throw;
                    }
                }

                CommitmentView commitment = null;
                // Multi-SIM plans skip the commitment lookup and pass null to the sale order.
                if (!primaryPlan.IsMultiSimPlan)
                    commitment = await _commitmentService.GetCommitmentByMsisdnAndClientId(order.MSISDN, clientId, language, order.OtoOrderId);

                DateTime dDT = ConversionHelper.ConvertHuaweiDateToDateTime(_config.General.VanityNumbersSecurityFixReleaseDate);
                // Picked-number validation applies only to orders added on or after the configured
                // release date; older orders skip it, and the number is checked without its
                // country code.
                if (order.AddedDate >= dDT)
                {
                    await _pickedNumberValidatorService.Validate(order.MSISDN.RemoveCountryCode(), clientId, client.Guid, order.NumberTier);
                }

                CreateSaleOrderRspMsg createSaleOrderResponse = null;
                List<string> errorList = new List<string>();
                // These three codes are the ones the eSIM path retries on; any other return code
                // is treated as success there.
                errorList.Add(RESOURCE_SOLD);
                errorList.Add(STATUS_IN_CORRECT);
                errorList.Add(CustomerPending);

                bool primIsHybrid = primaryPlan != null ? primaryPlan.IsHybrid : false;

                _logger.LogInformation("[Onboarding] OrderId={OrderId} | SimType={SimType} | ExternalOrderId={ExtOrderId} | ClientId={ClientId} | HuaweiCustId={HuaweiCustId} | MSISDN={MSISDN} | ICCID={ICCID} | Plan={PlanId} | IsNewPool={IsNewPool}",
                    order.Id, order.SimType, createSaleOrderRequest.Order.ExternalOrderId, clientId, client.HuaweiCustomerId, order.MSISDN, order.ICCID, primaryPlan.OfferingId, client.IsNewPool);

                // Physical SIMs get a single sale order call whose return code is only logged; no
                // retry or error mapping follows on this path.
                if (order.SimType == SimType.Physical)
                {
                    _logger.LogInformation("[Onboarding] Regular SIM CreateSalesOrder attempt | OrderId={OrderId} | ExtOrderId={ExtOrderId}",
                        order.Id, createSaleOrderRequest.Order.ExternalOrderId);

                    createSaleOrderResponse = await _orderService.CreateSalesOrder(
                        createSaleOrderRequest, commitment, primIsHybrid, (bool)client.IsNewPool);

                    _logger.LogInformation("[Onboarding] Regular SIM CreateSalesOrder result | OrderId={OrderId} | ReturnCode={ReturnCode} | HuaweiOrderId={HuaweiOrderId}",
                        order.Id, createSaleOrderResponse?.RspHeader?.ReturnCode, createSaleOrderResponse?.OrderId);

                    // Prireno service enablement
                    if (primaryPlan.IsBlue && !primaryPlan.IsJuniorPlan)
                    {
                        // Blue plans that are not junior plans also get a customer created through
                        // this service from the same sale request.
                        await _prirenoervice.CreateBlueCustomer(createSaleOrderRequest, primaryPlan, clientId);
                    }

                    if (!string.IsNullOrEmpty(promoCode))
                    {
                        // Codes starting with the configured referral prefix are logged as
                        // referrals, and all others as promo codes with the plan.
                        if (promoCode.StartsWith(_config.General.ReferralCodePrefix))
                            await AddAppliedReferralLog(order.Id, promoCode, clientId, language);
                        else
                            await AddAppliedPromoLog(order.Id, promoCode, clientId, language, primaryPlan);
                    }
                }
                else if (order.SimType == SimType.ESim)
                {
                    // ATTEMPT #1 (existing ICCID)
                    _logger.LogInformation("[Onboarding] eSIM CreateSalesOrder attempt #1 | OrderId={OrderId} | ExtOrderId={ExtOrderId} | ICCID={ICCID}",
                        order.Id, createSaleOrderRequest.Order.ExternalOrderId, order.ICCID);

                    // Attempt #1 reuses the stored ICCID. On CustomerPending it waits 15 seconds
                    // and retries, up to two more times; another listed code after a pending wait,
                    // or a first listed code other than pending, picks a fresh eSIM ICCID and
                    // retries, and a pending result after the new ICCID waits and retries once
                    // more. At most three calls run.
                    createSaleOrderResponse = await _pickEsimService.CreateSalesOrder(createSaleOrderRequest, commitment, primIsHybrid, true);

                    _logger.LogInformation("[Onboarding] eSIM CreateSalesOrder result #1 | OrderId={OrderId} | ReturnCode={ReturnCode}",
                        order.Id, createSaleOrderResponse?.RspHeader?.ReturnCode);

                    if (errorList.Contains(createSaleOrderResponse.RspHeader.ReturnCode))
                    {
                        if (createSaleOrderResponse.RspHeader.ReturnCode == CustomerPending)
                        {
                            _logger.LogWarning("[Onboarding] eSIM CustomerPending, waiting 15s before retry #2 | OrderId={OrderId}", order.Id);
                            await Task.Delay(15000);
                            createSaleOrderResponse = await _pickEsimService.CreateSalesOrder(createSaleOrderRequest, commitment, primIsHybrid, true);
                            _logger.LogInformation("[Onboarding] eSIM CreateSalesOrder result #2 | OrderId={OrderId} | ReturnCode={ReturnCode}",
                                order.Id, createSaleOrderResponse?.RspHeader?.ReturnCode);

                            if (createSaleOrderResponse.RspHeader.ReturnCode == CustomerPending)
                            {
                                _logger.LogWarning("[Onboarding] eSIM CustomerPending again, waiting 15s before retry #3 | OrderId={OrderId}", order.Id);
                                await Task.Delay(15000);
                                createSaleOrderResponse = await _pickEsimService.CreateSalesOrder(
                                    createSaleOrderRequest, commitment, primIsHybrid, true);
                                _logger.LogInformation("[Onboarding] eSIM CreateSalesOrder result #3 | OrderId={OrderId} | ReturnCode={ReturnCode}",
                                    order.Id, createSaleOrderResponse?.RspHeader?.ReturnCode);
                            }
                            else if (errorList.Contains(createSaleOrderResponse.RspHeader.ReturnCode))
                            {
                                _logger.LogWarning("[Onboarding] eSIM error after CustomerPending, picking new ICCID | OrderId={OrderId} | ReturnCode={ReturnCode}",
                                    order.Id, createSaleOrderResponse.RspHeader.ReturnCode);

                                // ATTEMPT #3 (new ICCID)
                                var newIccid = await _pickEsimService.PickEsim(
                                    new PickESIMBody { ProfileType = 1 }, true);

                                // The new ICCID is saved on the order and copied into the existing
                                // request, so the retry uses it while keeping the same external
                                // order id.
                                order.ICCID = newIccid.PickESimResponseBody.ICCID;
                                _logger.LogInformation("[Onboarding] eSIM new ICCID picked | OrderId={OrderId} | NewICCID={ICCID}", order.Id, order.ICCID);

                                await _orderRepository.Update(order);

                                createSaleOrderRequest.OrderItem.Subscriber.Information.ICCID = order.ICCID;

                                _logger.LogInformation("[Onboarding] eSIM CreateSalesOrder attempt #3 (new ICCID) | OrderId={OrderId} | ExtOrderId={ExtOrderId} | ICCID={ICCID}", order.Id, createSaleOrderRequest.Order.ExternalOrderId, order.ICCID);

                                // Retries with a new ICCID pass client.IsNewPool as the last
                                // argument, whereas retries with the stored ICCID pass true.
                                createSaleOrderResponse = await _pickEsimService.CreateSalesOrder(
                                    createSaleOrderRequest, commitment, primIsHybrid, (bool)client.IsNewPool);

                                _logger.LogInformation("[Onboarding] eSIM CreateSalesOrder result #3 (new ICCID) | OrderId={OrderId} | ReturnCode={ReturnCode}",
                                    order.Id, createSaleOrderResponse?.RspHeader?.ReturnCode);
                            }
                        }
                        else
                        {
                            // RESOURCE_SOLD or other errors
                            _logger.LogWarning("[Onboarding] eSIM RESOURCE_SOLD, picking new ICCID | OrderId={OrderId} | ReturnCode={ReturnCode}",
                                order.Id, createSaleOrderResponse.RspHeader.ReturnCode);

                            var newIccid = await _pickEsimService.PickEsim(
                                new PickESIMBody { ProfileType = 1 }, true);

                            order.ICCID = newIccid.PickESimResponseBody.ICCID;
                            _logger.LogInformation("[Onboarding] eSIM new ICCID picked | OrderId={OrderId} | NewICCID={ICCID}", order.Id, order.ICCID);

                            await _orderRepository.Update(order);

                            createSaleOrderRequest.OrderItem.Subscriber.Information.ICCID = order.ICCID;

                            _logger.LogInformation("[Onboarding] eSIM CreateSalesOrder attempt #2 (new ICCID) | OrderId={OrderId} | ExtOrderId={ExtOrderId} | ICCID={ICCID}",
                                order.Id, createSaleOrderRequest.Order.ExternalOrderId, order.ICCID);

                            createSaleOrderResponse = await _pickEsimService.CreateSalesOrder(
                                    createSaleOrderRequest, commitment, primIsHybrid, (bool)client.IsNewPool);

                            _logger.LogInformation("[Onboarding] eSIM CreateSalesOrder result #2 (new ICCID) | OrderId={OrderId} | ReturnCode={ReturnCode}",
                                order.Id, createSaleOrderResponse?.RspHeader?.ReturnCode);

                            if (createSaleOrderResponse.RspHeader.ReturnCode == CustomerPending)
                            {
                                _logger.LogWarning("[Onboarding] eSIM CustomerPending after ICCID retry, waiting 15s | OrderId={OrderId}", order.Id);
                                await Task.Delay(15000);
                                _logger.LogInformation("[Onboarding] eSIM CreateSalesOrder attempt #3 | OrderId={OrderId} | ExtOrderId={ExtOrderId}",
                                    order.Id, createSaleOrderRequest.Order.ExternalOrderId);
                                createSaleOrderResponse = await _pickEsimService.CreateSalesOrder(
                                    createSaleOrderRequest, commitment, primIsHybrid, true);
                                _logger.LogInformation("[Onboarding] eSIM CreateSalesOrder result #3 | OrderId={OrderId} | ReturnCode={ReturnCode}",
                                    order.Id, createSaleOrderResponse?.RspHeader?.ReturnCode);
                            }
                        }
                    }

                    if (createSaleOrderResponse == null)
                        throw new KSAException(KSAExceptionCode.Huawei.Response_Is_Null);

                    // A listed code still present after the retries maps to its own exception:
                    // pending, sold, or a general sale-order error for the remaining code.
                    if (errorList.Contains(createSaleOrderResponse.RspHeader.ReturnCode))
                    {
                        _logger.LogError("[Onboarding] eSIM all retries exhausted | OrderId={OrderId} | FinalReturnCode={ReturnCode}",
                            order.Id, createSaleOrderResponse.RspHeader.ReturnCode);

                        if (createSaleOrderResponse.RspHeader.ReturnCode == CustomerPending)
                        {
                            // The outer catch answers this code with a support email instead of
                            // cancelling the number.
                            throw new KSAException(KSAExceptionCode.Huawei.CreateSalesOrder_CustomerPending_KSAException);
                        }
                        else if (createSaleOrderResponse.RspHeader.ReturnCode == RESOURCE_SOLD)
                        {
                            throw new KSAException(KSAExceptionCode.Huawei.RESOURCE_SOLD_KSAException);
                        }
                        else
                        {
                            // This is one of the codes for which the outer catch cancels the
                            // number.
                            throw new KSAException(KSAExceptionCode.Huawei.CreateSalesOrder_KSAException);
                        }
                    }
                    else
                    {
                        _logger.LogInformation("[Onboarding] eSIM CreateSalesOrder SUCCESS | OrderId={OrderId} | HuaweiOrderId={HuaweiOrderId} | CustomerId={CustomerId}",
                            order.Id, createSaleOrderResponse?.OrderId, createSaleOrderResponse?.CustomerId);
                    }

                    if (primaryPlan.IsBlue && !primaryPlan.IsJuniorPlan)
                        await _prirenoervice.CreateBlueCustomer(createSaleOrderRequest, primaryPlan, clientId);

                    if (!string.IsNullOrEmpty(promoCode))
                    {
                        if (promoCode.StartsWith(_config.General.ReferralCodePrefix))
                            await AddAppliedReferralLog(order.Id, promoCode, clientId, language);
                        else
                            await AddAppliedPromoLog(order.Id, promoCode, clientId, language, primaryPlan);
                    }
                }

                // Both paths store the customer id returned by the sale order on the client.
                if (createSaleOrderResponse != null)
                {
                    client.HuaweiCustomerId = createSaleOrderResponse.CustomerId.ToString();
                    await _clientRepository.Update(client);
                }

                // Extra SIMs are activated only after the primary sale order; a failure here still
                // reaches the catches below.
                await _clientService.ActivateExtraSims(extraSimsOrder, order, client, nationalitySemati, primaryPlan);

                newMobileNumResponse = createSaleOrderResponse.OrderId;

                // Only the first extra SIM's number is registered as a client and linked to this
                // client as a secondary line, with the number itself as nickname.
                if (extraSimsOrder.Any())
                {
                    // if ExtraSim sim exists...add sim to client Msisdn's list
                    var clientMsisdn = (await _clientService.AddNewClient(extraSimsOrder.FirstOrDefault().Msisdn));

                    // Add new seconday line for additional sim, to serve it appropriately
                    SecondaryLineRequest secondaryLineRequest = new SecondaryLineRequest
                    {
                        MSISDN = extraSimsOrder.FirstOrDefault().Msisdn,
                        NickName = extraSimsOrder.FirstOrDefault().Msisdn
                    };

                    await _secondaryLineService.AddSecondaryLine(clientMsisdn.ClientId, clientId, secondaryLineRequest);
                }
            }
            catch (KSAException ex)
            {
                // Exception codes are compared through their ToString values in the checks below.
                var huaweiErrorCode = ex.Code;
                _logger.LogError(ex, "[Onboarding] KSAException | OrderId={OrderId} | ExceptionCode={ExceptionCode} | Message={Message} | SimType={SimType} | MSISDN={MSISDN} | ClientId={ClientId} | HuaweiCustId={HuaweiCustId}",
                    order.Id, huaweiErrorCode.ToString(), ex.Message, order.SimType, order.MSISDN, clientId, client?.HuaweiCustomerId);

                if (huaweiErrorCode.ToString() == KSAExceptionCode.Huawei.CreateSalesOrder_CustomerPending_KSAException.ToString())
                {
                    // do not cancel number for customer pending, but it needs to be communicated to the free_nids team
                    _logger.LogInformation("[Onboarding] CustomerPending - sending BSS support email | OrderId={OrderId} | MSISDN={MSISDN}",
                        order.Id, order.MSISDN);
                    // CustomerPending leaves the number reserved and sends a support email instead
                    // of cancelling it.
                    await SendBssSupportToFreeNID(client);
                }
                else if ((huaweiErrorCode.ToString() == KSAExceptionCode.Huawei.ChangeCustomerServiceNumber_KSAException.ToString())
                    || (huaweiErrorCode.ToString() == KSAExceptionCode.Huawei.CreateSalesOrder_KSAException.ToString())
                    || (huaweiErrorCode.ToString() == KSAExceptionCode.Huawei.InvalidPrefix_Hybrid_KSAException.ToString()))
                {
                    _logger.LogInformation("[Onboarding] Cancelling mobile number after BSS failure | OrderId={OrderId} | MSISDN={MSISDN} | ErrorCode={ErrorCode}",
                        order.Id, order.MSISDN, huaweiErrorCode.ToString());

                    try
                    {
                        // The number is cancelled only for these three codes; any other
                        // KSAException code is rethrown without a cancellation.
                        await CancelMobileNumber(request.IAMToken, order, nationalitySemati, client, newMobileNumResponse);
                    }
                    catch (Exception cancelEx)
                    {
                        _logger.LogError(cancelEx, "[Onboarding] CancelMobileNumber failed | OrderId={OrderId} | MSISDN={MSISDN}",
                            order.Id, order.MSISDN);
                        // If the cancellation itself fails, the original exception is thrown so
                        // callers see the sale failure.
                        throw ex; // re-throw original KSAException so caller gets the BSS error, not the cancel error
                    }
                }

                throw ex;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex,
                    "[Onboarding] Unexpected exception | OrderId={OrderId} | Message={Message} | SimType={SimType} | MSISDN={MSISDN} | ClientId={ClientId}",
                    order.Id, ex.Message, order.SimType, order.MSISDN, clientId);
                // Any exception that is not a KSAException cancels the number; if the cancellation
                // throws, that exception replaces the original.
                await CancelMobileNumber(request.IAMToken, order, nationalitySemati, client, newMobileNumResponse);
                throw;
            }

            // Reached only after the sale stage succeeded; the order is stamped and saved before
            // CompleteOrder runs.
            order.ActivationDateTime = DateTime.UtcNow;
            await _orderRepository.Update(order);
            await CompleteOrder(orderType, order, client);

            // PDF and notification failures are logged but do not undo the activation; a failed
            // PDF also skips the notification, since both share this try.
            try
            {
                _logger.LogTrace("ACTIVATION COMPLETED WILL INFORM USER");
                await _eContractService.GeneratePdf(order.Id, language);
                await NotifyOnSuccessfullActivation(client, order, language);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error occurred on informing user about activation (Generate Pdf): ");
            }

            // Analytics are logged only for the activation order type.
            if (orderType == OrderType.Actvation)
            {
                await AnalyticsLog(exceptionFlag, primaryPlan, order, client, nationalitySemati);
            }

            // ActivationSuccessfull is always true here because failures leave by exception;
            // HuaweiOrderId carries the primary sale order id.
            return new SimActivationResponseDTO
            {
                OrderId = order.Id,
                HuaweiOrderId = newMobileNumResponse,
                ActivationSuccessfull = true
            };
        }
    }
}

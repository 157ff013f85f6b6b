/*
 * Runs the port-in activation for a SIM-only order, moving a customer's existing number from
 * another operator onto a new SIM or eSIM plus any extra SIMs. It validates the order, plan,
 * blacklist and supplied ICCIDs, assigns unused ICCIDs to the main and extra SIMs, turns a promo
 * or referral code into a secondary offering and a discount percentage, and checks the stock
 * status of physical SIMs. It then runs the individual identity check once per order, creates the
 * Huawei sales order (an eSIM gets one retry with a freshly picked ICCID), activates the extra
 * SIMs, marks the porting request as sales-order-created and schedules a Hangfire job that polls
 * the porting status. Any failure in the sales-order stage cancels the mobile number through the
 * individual service and rethrows, and a successful run submits an Adjust event chosen by the
 * exception flag.
 */
using Hangfire;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.Portability;
using TorroRex.Entities.API.Models.SematiModels.IndividualService;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.OrderServices;
using TorroRex.Entities.Database.Models.Semati.IndividualService;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public partial class NumberPortabilityService : BaseService, INumberPortabilityService
    {
        /// <summary>
        /// Returns a response naming the donor operator when every step succeeds, and throws a
        /// KSAException on any rejected check. The language argument is replaced by the client's
        /// stored language before it is used.
        /// </summary>
        public async Task<SubmitPortInResponseDTO> RequestPortIn(RequestPortInRequest request, int clientId, IndividualServiceExceptionFlag exceptionFlag = IndividualServiceExceptionFlag.None, ServiceLanguage language = ServiceLanguage.Arabic)
        {
            _logger.LogInformation("PortIn-sim with request for order: {orderId}", request?.OrderId);
            // Global switch: when activation is disabled in configuration, nothing is read or
            // written.
            if (!_config.General.EnableActivation) throw new KSAException(KSAExceptionCode.Activation.ActivationDisabled);

            // Drops blank or whitespace ICCID entries so the duplicate check and the index-based
            // assignment below only see real values.
            request.ICCID = request?.ICCID != null && request.ICCID.Any() ? request.ICCID.Where(iccid => !string.IsNullOrWhiteSpace(iccid)).ToList() : request.ICCID;

            var client = await _clientRepository.Find(clientId);
            // From here on, the client's own language drives Semati, the commitment lookup, logs,
            // the eContract and the operator name in the response.
            language = client.Language;

            // Uses the given order id, or else the client's latest SIM-only order.
            var order = await _orderRepository.FindByIdOrGetLatestOrder(request.OrderId, clientId, OrderType.SimOnly);
            var nationalities = await GetCachedNationalities();
            // The nationality must match on both the Arabic and the English name, or it stays null
            // and the individual check below rejects the client.
            var nationality = nationalities.FirstOrDefault(n => n.ArabicName == order.NationalityAr && n.EnglishName == order.NationalityEn);
            var plan = await _primaryPlanRepository.Find(order.SelectedPlanId!.Value);
            // A mismatch between the order's SIM type and the plan's eSIM capability is rejected
            // only for new-user plans that are not zero packages; for any other plan the mismatch
            // is allowed.
            if ((order.SimType == SimType.Regular && plan.HasESim) || (order.SimType == SimType.eSIM && !plan.HasESim))
            {
                if (plan.IsNewUserPlan && !plan.IsZeroPackage)
                    throw new KSAException(KSAExceptionCode.Plan.NewUserPlanNotAllowed);
            }

            var clientBlackListed = await _blacklistedNationalIDRepository.IsBlackListed(client.NationalityId);
            if (clientBlackListed)
                throw new KSAException(KSAExceptionCode.BlacklistedNationalID.NationalIdBlacklisted);

            // Any ICCID that appears twice fails the request, e.g. ["A","B","A"] gives a group "A"
            // with two items, so SimRedundant is thrown.
            if (request?.ICCID != null && request.ICCID.Any() ?
                    request.ICCID.GroupBy(x => x).Any(x => x.Skip(1).Any()) : false)
                throw new KSAException(KSAExceptionCode.Activation.SimRedundant);

            await ValidateOrder(order);
            var extraSimsOrder = (await _extraSimOrderRepository.FindByOtoOrderId(order.Id)).ToList();
            // Removes ICCIDs that the order or its extra SIMs already hold, so the list keeps only
            // unassigned cards for the filling step below.
            if (!string.IsNullOrEmpty(order.ICCID) && request.ICCID != null)
                request.ICCID?.RemoveAll(c => c == order.ICCID);
            if (extraSimsOrder?.Any(x => !string.IsNullOrEmpty(x?.ICCID)) == true && request.ICCID != null)
                request.ICCID?.RemoveAll(e => extraSimsOrder.Any(x => !string.IsNullOrEmpty(x?.ICCID) && x.ICCID == e));
            // Fills missing ICCIDs from the remaining list: extra SIMs without one take entries in
            // order from the front, and the main order takes the last entry. E.g. with ["X","Y"],
            // one empty extra SIM and an empty order ICCID, the extra SIM gets X and the order
            // gets Y.
            if (string.IsNullOrEmpty(order.ICCID) || extraSimsOrder?.Any(x => string.IsNullOrEmpty(x?.ICCID)) == true)
            {
                if(extraSimsOrder != null && extraSimsOrder.Any())
                {
                    int nextIccid = 0;
                    for (int i =  0; i < extraSimsOrder.Count; i++)
                    {
                        if (string.IsNullOrEmpty(extraSimsOrder[i].ICCID))
                        {
                            extraSimsOrder[i].ICCID = request.ICCID?[nextIccid++];
                        }
                    }
                }
                if (string.IsNullOrEmpty(order.ICCID))
                {
                    order.ICCID = request.ICCID?.LastOrDefault();
                }
            }
            // The order's secondary plan is the default, with id 0 looked up when none is set; a
            // discounted offer from a promo or referral code below replaces it.
            var secondaryPlan = await _secondaryPlanRepository.Find(order.SecondaryPlanId ?? 0);
            string? mgmMsisdn = null;
            string? msIsdnPromoOperator = null;
            string? mgmRewardItemId = null;
            string? promoCode = "";
            int discountPercentage = 0;

            // Blue plans that allow juniors pass the configured FNF offering id to the sales order
            // as the promo operator.
            if (plan.IsBlue && plan.AllowedJuniorCount > 0)
            {
                msIsdnPromoOperator = _config.Huawei.FNFOfferingId;
            }
            (int result, dynamic returnObject) = await OrderHasDiscountCode(order.Id);

            if (result == 1 && returnObject != null)
            {
                promoCode = returnObject.PromoCode;
                // A promo code is first looked up as a batch code; only when no batch code matches
                // is it tried as a pool code.
                var promoCodeEntity = await _batchPromoCodeRepository.GetByCode(returnObject.PromoCode);
                if (promoCodeEntity != null)
                {
                    var batch = await _batchRepository.GetById(promoCodeEntity.BatchId);
                    var batchPlan = await _batchPlanRepository.GetByBatchAndPlan(promoCodeEntity.BatchId, plan.OfferingId, PromoCodePlanType.Primary);
                    if (batchPlan != null && !string.IsNullOrEmpty(batchPlan.DiscountedOfferId))
                    {
                        secondaryPlan = new SecondaryPlan { OfferingId = batchPlan.DiscountedOfferId };

                        // The plan-level percentage wins when it is positive, otherwise the batch
                        // default, otherwise 0. E.g. batch plan 0 and batch default 15 give 15;
                        // the value is truncated to an int.
                        discountPercentage = (int)(batchPlan.DiscountPercentage > 0 ?
                            batchPlan.DiscountPercentage :
                            batch?.DefaultDiscountPercentage ?? 0);
                    }
                }
                else
                {
                    var poolCode = await _poolRepository.GetByCode(returnObject.PromoCode);
                    if (poolCode != null)
                    {
                        var poolPlan = await _poolPlanRepository.GetByPoolAndPlan(poolCode.Id, plan.OfferingId, PromoCodePlanType.Primary);
                        if (poolPlan != null && !string.IsNullOrEmpty(poolPlan.DiscountedOfferId))
                        {
                            secondaryPlan = new SecondaryPlan { OfferingId = poolPlan.DiscountedOfferId };

                            // Same rule as for batches: the pool plan's percentage if it is
                            // positive, otherwise the pool code's default.
                            discountPercentage = (int)(poolPlan.DiscountPercentage > 0 ?
                                poolPlan.DiscountPercentage :
                                poolCode.DefaultDiscountPercentage);
                        }
                    }
                }
            }
            else if (result == 2 && returnObject != null)
            {
                promoCode = returnObject.RefferalCode;
                // The referral code must belong to an existing client; that client's number
                // becomes the MGM referrer passed to the sales order.
                var clientCode = await _clientMsisdnRepository.GetClientByReferralCode(returnObject.RefferalCode);
                if (clientCode == null)
                {
                    throw new KSAException(KSAExceptionCode.Client.ClientDoesntExist);
                }
                else
                {
                    mgmMsisdn = clientCode.PhoneNumber;
                    var mgmServiceNumberPrimaryOffer = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(clientCode.PhoneNumber);
                    // The referrer's purchased primary offering must match a cached Blue plan, or
                    // the referral is rejected with SelectedPlanNotFound.
                    PrimaryPlan mgmPrimaryPlan = (await GetCachedPrimaryPlans()).Where(x => x.IsBlue && x.OfferingId == mgmServiceNumberPrimaryOffer.OfferingID).FirstOrDefault()
                    ?? throw new KSAException(KSAExceptionCode.Offer.SelectedPlanNotFound);
                    secondaryPlan = await _utilityHuaweiService.PrepareMGMSecondaryPlanRequest(clientCode.PhoneNumber, plan, mgmPrimaryPlan);

                    // The reward item depends on the referrer's plan: prepaid referrers get the
                    // prepaid item, any other payment type gets the postpaid one.
                    mgmRewardItemId = mgmPrimaryPlan.PaymentType == PaymentType.Prepaid ?
                        _config.MGMConfig.PrepaidRewardItemId :
                        _config.MGMConfig.PostpaidRewardItemId;

                    discountPercentage = await _clientReferralcodeService.GetDiscountPercentage(clientCode.PhoneNumber, plan.OfferingId);
                }
            }

            if (order.SimType == SimType.Regular)
            {
                // Only a status value of 2 lets a physical SIM through; eSIM orders skip this
                // inventory check.
                var simStatus = await _inventoryService.QuerySIMStatus(order.ICCID, clientId);
                if (simStatus.SIMStatus != 2)
                    throw new KSAException(KSAExceptionCode.Activation.SimNotAvailable);
            }

            // Each physical extra SIM needs the same inventory status; eSIM extra lines are not
            // checked.
            for (int i = 0; i < extraSimsOrder.Count; i++)
            {
                if (extraSimsOrder[i].SimType == SimType.eSIM)
                    continue;

                var extraSimStatus = await _inventoryService.QuerySIMStatus(extraSimsOrder[i].ICCID, clientId);
                if (extraSimStatus.SIMStatus != 2)
                    throw new KSAException(KSAExceptionCode.Activation.SimNotAvailable);
            }

            // The client's latest portability request supplies the donor operator and the number
            // being ported.
            var portabilityRequest = await _portabilityRepository.GetLatestOrder(clientId);
            var op = await _operatorRepository.Find(portabilityRequest.CurrentOperatorId);

            // The order's MSISDN ends up as the porting request's number without its country code.
            order.MSISDN = !string.IsNullOrWhiteSpace(order.MSISDN) ? order.MSISDN.RemoveCountryCode() : portabilityRequest.MSISDN.RemoveCountryCode();
            order.MSISDN = portabilityRequest.MSISDN.RemoveCountryCode();
            // The identity check runs only once per order; later calls for an order already marked
            // complete go straight to the Huawei steps.
            if (!order.IndividualCheckComplete)
            {
                if (nationality == null || client.Nationality == -1)
                {
                    throw new KSAException(KSAExceptionCode.Client.UnknownClientNationality);
                }

                // The main SIM is listed first and the extra SIMs follow in their order, each
                // flagged as an eSIM profile when its SIM type is eSIM.
                var simList = new List<SimInfo> { new SimInfo(null, order.ICCID, isESimProfile: order.SimType == SimType.eSIM) };
                simList.AddRange(extraSimsOrder?.Select(x => new SimInfo(null, x?.ICCID, isESimProfile: x.SimType == SimType.eSIM)));

                IndividualServiceResponse? semati = null;
                try
                {
                    semati = await _individualService.CheckIfAbleToTransferNumber(new QueryNewMobileNumberModel
                    {
                        IAMToken = request.IAMToken,
                        ExceptionFlag = exceptionFlag,
                        OrderId = order.Id,
                        SimList = simList,
                        MSISDN = order.MSISDN,
                        SubscriptionType = plan.PaymentType
                    }, nationality, client, order, language);
                }
                catch (KSAException ksaException) when (ksaException.Code is KSAExceptionCode.Semati &&
                    (KSAExceptionCode.Semati)ksaException.Code == KSAExceptionCode.Semati.SemattiIndividualrNotFoundException &&
                    _config.DisabledServices.IsCorrectNationalityDisabled)
                {
                    // When Semati reports no such individual and the correct-nationality check is
                    // disabled in configuration, the caller gets the general suspension message in
                    // place of the Semati error.
                    throw new KSAException(KSAExceptionCode.General.SuspensionMessage);
                }
                catch (KSAException Ex)
                {
                    _logger.LogError(Ex, "Error while calling Check If Able To Transfer Number");
                    throw;
                }

                // Personal data returned by Semati overwrites the client's stored data, and the
                // order is marked as checked before both are saved with a new activation date.
                UpdateClientPersonalData(client, semati.Person);
                SetIndividualCheck(order);
                await _clientRepository.Update(client);
                order.LastActivationDate = DateTime.UtcNow;
                await _orderRepository.Update(order);
            }

            if (string.IsNullOrWhiteSpace(client.HuaweiCustomerId))
            {
                // A client without a Huawei customer id gets one here, so the eSIM email update
                // below has an id to use.
                client.HuaweiCustomerId = await GetHuaweiCustomerId(client.NationalityId, nationality);
                await _clientRepository.Update(client);
            }

            try
            {
                if (order.SimType == SimType.eSIM && !string.IsNullOrEmpty(client.HuaweiCustomerId))
                {
                    try
                    {
                        // Stores the order's eSIM email on the Huawei customer profile. A
                        // NoDataModified answer is only logged, while any other error is rethrown
                        // and reaches the outer handler that cancels the number.
                        await _changeCustomerProfileService.ChangeCustomerInfo(new CustomerInfo { CustomerId = client.HuaweiCustomerId, additionalProperty = new AdditionalPropertyDTO() { Code = "esim_email", Value = order.ESimEmail } });
                    }
                    catch (KSAException ksaException) when (ksaException.Code is KSAExceptionCode.Huawei &&
                    (KSAExceptionCode.Huawei)ksaException.Code == KSAExceptionCode.Huawei.HuaweiHttpRequestNoDataModified)
                    {
                        _logger.LogError(ksaException, "Error @ChangeCustomerInfo: NoDataModified @RequestPortIn with orderId: {order}", order.Id);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Error from Huawei occurred @ChangeCustomerInfo @RequestPortIn with orderId: {order}", order.Id);
                        throw;
                    }
                }

                var settings = await _globalSettingsService.GetSettings();

                decimal planFees = await _utilityHuaweiService.CalculatePlanFees(plan.OfferingId);
                if (discountPercentage > 0)
                    planFees = Math.Floor(planFees.ApplyDiscount(discountPercentage));

                // The initial balance equals the plan fees only when the plan sends an initial
                // balance and that service is not disabled in configuration; otherwise it starts
                // at zero.
                decimal initialBalance = plan.SendInitialBalance && !_config.DisabledServices.IsSendInitialBalanceDisabled ?
                    planFees :
                    decimal.Zero;

                if (discountPercentage > 0)
                {
                    // The plan's price is changed in memory so that the discounted, rounded-down
                    // price flows into the fallback balance and the sales order.
                    plan.Price = Math.Floor(plan.Price.ApplyDiscount(discountPercentage));
                }

                // Blue plans that are prepaid or real hybrid and still have a zero balance get the
                // discounted price converted with the HuaweiCurrencyRatio setting.
                if (initialBalance == decimal.Zero && plan.IsBlue)
                {
                    if (plan.PaymentType == PaymentType.Prepaid ||
                        plan.IsRealHybrid)
                        initialBalance = (decimal)plan.Price.ConvertToHuaweiPrice(settings[SettingsType.HuaweiCurrencyRatio]);
                }

                // The request is built with the order's current ICCID; on the eSIM path that value
                // is patched after a new ICCID is picked.
                var input = new CreateSaleOrderRequest(client, nationality, portabilityRequest, order.ICCID, op, order, plan, settings, _config, initialBalance, mgmMsisdn, msIsdnPromoOperator, mgmRewardItemId, secondaryPlan);
                var commitmentResult = await _commitmentService.GetCommitmentByMsisdnAndClientId(order.MSISDN, clientId, language, order.OtoOrderId);
                var isHybrid = plan?.IsHybrid ?? false;
                CreateSaleOrderRspMsg? baseStatus = null;
                // These two return codes mean the ICCID cannot be used: on the eSIM path they
                // trigger one retry with a new ICCID, and if the retry also returns one of them
                // the request fails.
                List<string> acceptableStatuses = new List<string> { RESOURCE_SOLD, STATUS_IN_CORRECT };
                if (order.SimType == SimType.Regular)
                {
                    _logger.LogInformation(client.IsNewPool.Value ? "New Pool Call PortIn activate regular sim {clientId}" : "Old Pool Call PortIn activate regular sim {clientId}", clientId);
                    // A regular SIM gets a single sales-order call with no ICCID retry. Blue
                    // customer creation and the applied-code log follow only if that call does not
                    // throw.
                    baseStatus = await _huaweiOrderService.CreateSalesOrder(input, commitmentResult, isHybrid, client.IsNewPool.Value);
                    if (plan.IsBlue && !plan.IsJuniorPlan)
                        await _prirenoervice.CreateBlueCustomer(input, plan, clientId);
                    if (!string.IsNullOrEmpty(promoCode))
                    {
                        // Codes that start with the configured referral prefix are logged as
                        // referrals; any other code is logged as a promo.
                        if (promoCode.StartsWith(_config.General.ReferralCodePrefix))
                            await AddAppliedReferralLog(order.Id, promoCode, clientId, language);

                        else
                            await AddAppliedPromoLog(order.Id, promoCode, clientId, language, plan);
                    }
                }
                else if (order.SimType == SimType.eSIM)
                {
                    _logger.LogInformation(client.IsNewPool.Value ? "New Pool Call PortIn activate E-sim {clientId}" : "Old Pool Call PortIn activate E-sim {clientId}", clientId);
                    baseStatus = await _pickEsimService.CreateSalesOrder(input, commitmentResult, isHybrid, client.IsNewPool.Value);
                    if (acceptableStatuses.Contains(baseStatus.RspHeader.ReturnCode))
                    {
                        // Picks a fresh eSIM profile and saves its ICCID on the order before the
                        // second sales-order call, so the order keeps the ICCID that Huawei was
                        // last sent.
                        var generatedIccid = await _pickEsimService.PickEsim(new PickESIMBody { ProfileType = 1 }, client.IsNewPool.Value);
                        order.ICCID = generatedIccid.PickESimResponseBody.ICCID;
                        _logger.LogTrace("Get new ICCID from pick eSIM for port In activate sim : {iccid}", generatedIccid.PickESimResponseBody.ICCID);
                        await _orderRepository.Update(order);
                        input.OrderItem.Subscriber.Information.ICCID = order.ICCID;
                        baseStatus = await _pickEsimService.CreateSalesOrder(input, commitmentResult, isHybrid, client.IsNewPool.Value);
                    }
                    if (baseStatus == null)
                        throw new KSAException(KSAExceptionCode.Huawei.CanNotGetIccid);
                    if (acceptableStatuses.Contains(baseStatus.RspHeader.ReturnCode))
                    {
                        // Returns a specific error for a sold resource; any other code from the
                        // list is reported as an incorrect status, which the outer handler answers
                        // by cancelling the number.
                        if (baseStatus.RspHeader.ReturnCode == RESOURCE_SOLD)
                            throw new KSAException(KSAExceptionCode.Huawei.ResourceIsSold);
                        else
                            throw new KSAException(KSAExceptionCode.Huawei.StatusIsInCorrect);
                    }
                    if (plan.IsBlue && !plan.IsJuniorPlan)
                        await _prirenoervice.CreateBlueCustomer(input, plan, clientId);
                    if (!string.IsNullOrEmpty(promoCode))
                    {
                        if (promoCode.StartsWith(_config.General.ReferralCodePrefix))
                            await AddAppliedReferralLog(order.Id, promoCode, clientId, language);

                        else
                            await AddAppliedPromoLog(order.Id, promoCode, clientId, language, plan);
                    }
                }

                if (baseStatus != null)
                {
                    // The customer id returned by the sales order replaces the stored one whenever
                    // there is a response.
                    client.HuaweiCustomerId = baseStatus.CustomerId.ToString();
                    await _clientRepository.Update(client);
                }

                // Extra SIMs are activated only after the main sales order; the client then
                // becomes partially active and the porting request moves to SalesOrderCreated.
                await _clientService.ActivateExtraSims(extraSimsOrder, order, client, nationality, plan);
                await _clientRepository.UpdateStatus(client.Id, ClientStatus.PartiallyActive);

                portabilityRequest.Status = NumberPortingStatus.SalesOrderCreated;
                await _portabilityRepository.Update(portabilityRequest);

                try
                {
                    // A failed eContract PDF is logged and does not stop the port-in.
                    await _eContractService.GeneratePdf(order.Id, language);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, $"Error during eContract for client {client.Email} generation in PortInSubmit: ");
                }

                // Hangfire serializes these arguments when it schedules the job and runs the
                // porting-status check after the configured MNP interval.
                BackgroundJob.Schedule(() =>
                    CheckMNPOrderStatus(
                        portabilityRequest,
                        order.Id,
                        order.ClientAddressId,
                        language
                ),
                _config.Huawei.MNPCheckInterval);
            }
            catch (KSAException Ex)
            {
                _logger.LogError(Ex, "Error Huawei occurred on Create Sales Order : {order}", order.Id);
                _logger.LogError(Ex, "Error Huawei occurred on Create Sales Order : {order}", order.Id);
                var errorCode = Ex.Code.ToString();
                // Error codes are compared by name. For failed SIM serial, incorrect status or
                // timed-out extra SIM orders, the number is cancelled through Semati; the original
                // error is rethrown even when the cancellation itself fails.
                if (errorCode == KSAExceptionCode.Huawei.HuaweiSimSerialFailed.ToString() ||
                    errorCode == KSAExceptionCode.Huawei.StatusIsInCorrect.ToString() ||
                    errorCode == KSAExceptionCode.Huawei.ExtraSimOrderTimedOut.ToString())
                {
                    try
                    {
                        await CancelMobilNumber(request.IAMToken, order, nationality, client);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Error semati occurred on Cancel mobile number : {order}", order.Id);
                        throw Ex;
                    }
                }
                throw Ex;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error Huawei occurred on Create Sales Order : {order}", order.Id);
                // Any non-KSA failure always cancels the number before rethrowing; if the
                // cancellation throws, that exception propagates in place of the original one.
                await CancelMobilNumber(request.IAMToken, order, nationality, client);
                throw;
            }

            // The PortinSemati flag sends the Adjust port-in event at once, PortInHuawei queues it
            // as pending, and the default None flag sends nothing.
            if (exceptionFlag == IndividualServiceExceptionFlag.PortinSemati)
            {
                await _adjustService.SubmitEvent(new AdjustEventParameters(
                    AdjustEvent.PortIn,
                    plan.PaymentType,
                    plan.IsHybrid,
                    client.Id,
                    order.Id,
                    order.SimType == SimType.eSIM,
                    order.MSISDN));
            }
            else if (exceptionFlag == IndividualServiceExceptionFlag.PortInHuawei)
            {
                await _adjustService.SubmitPendingEvent(AdjustEvent.PortIn, client.Id, order.MSISDN, order.Id);
            }

            // The operator name is English only when the client's language is EN; any other
            // language gets the Arabic name.
            var portInResponse = new SubmitPortInResponseDTO
            {
                OrderId = order.Id,
                Operator = language == ServiceLanguage.EN ? op.NameEN : op.NameAR,
                ActivationSuccessfull = true,
            };

            return portInResponse;
        }
    }
}

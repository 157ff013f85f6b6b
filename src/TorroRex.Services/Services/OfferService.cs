/*
 * Manages marketing offers (create, read, update, delete, each tied to a teaser attachment) and
 * changes a mobile line's subscription: it validates and switches payment type, changes the
 * primary offering, previews a move to a new plan, and buys supplementary offerings. Most
 * subscription workflows strip the country code from the number and query the currently purchased
 * primary offering from the offering service. They compare it with primary plans held in a shared
 * memory cache, call the offering service to make the change, and then write history, complete
 * promos and submit events through _adjustService. The primary-plan list and the cancel-plan table
 * are each cached as one entry under a fixed key.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using TorroRex.Common;
using TorroRex.Common.Enums;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.EsimInformation;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.LineTermination;
using TorroRex.Entities.API.Models.OfferModels.Base;
using TorroRex.Entities.API.Models.OfferModels.Models;
using TorroRex.Entities.API.Models.OfferModels.Requests;
using TorroRex.Entities.API.Models.PlanModels.Mobile;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.API.WebParams.Mobile;
using TorroRex.Entities.Database;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Enums.Plan;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Client = TorroRex.Entities.Database.Models.Client;
using Offer = TorroRex.Entities.Database.Models.Offer;
using PaymentType = TorroRex.Entities.Enums.PaymentType;
using TorroRex.Entities.API.Models.EtisalModels.CreateTT;
using TorroRex.Services.Helpers;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// Collaborators are resolved from the service provider rather than injected one by one; the
    /// base class receives the provider, cache and HTTP context accessor and supplies the Logger
    /// and _memoryCache members used below.
    /// </summary>
    public class OfferService : BaseHuaweiService, IOfferService
    {
        private IOfferRepository _offerRepository;
        private IAttachmentRepository _attachmentRepository;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly ISecondaryPlanRepository _secondaryPlanRepository;
        private readonly IAdjustService _adjustService;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly IEsimInformationService _simInfoService;
        private readonly IClientPlanService _clientPlanService;
        private readonly IPromissoryNoteRepository _promissoryNoteRepository;
        private readonly IBillingHuaweiService _billingHuaweiService;
        private readonly IChangePaymentTypeRepository _changePaymentTypeRepository;
        private readonly IClientRepository _clientRepository;
        private readonly IRecurringPaymentRepository _recurringPaymentRepository;
        private readonly IOtoOrderRepository _otoOrderRepository;
        private readonly IExtraSimOtoOrderRepository _extraSimRepo;
        private readonly IChangePlanEligibilityRepository _changePlanEligibilityRepository;
        private readonly IPromoOffersService _promoOffersService;
        private readonly IAlhilaService _prirenoervice;
        private readonly IJuniorBlueLogRepository _juniorRepository;
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        private readonly ILineTerminationService _lineTerminationService;
        private readonly ILineTerminationReasonRepository _lineTerminationReasonRepository;
        private readonly IGlobalSettingsService _globalSettingsService;
        private readonly IPostpondedCreditLimitRepository _postpondedCreditLimitRepository;
        /// <summary>
        /// Cache key for the full primary-plan list read by GetCachedPrimaryPlans; one entry holds
        /// every plan, so lookups by offering id are done in memory with LINQ.
        /// </summary>
        private const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";
        /// <summary>
        /// Cache key for the full cancel-plan-subscription table read by GetCancelPlanSubscribtion
        /// after a supplementary purchase succeeds.
        /// </summary>
        private const string CANCEL_PLAN_SUBSCRIBTION_KEY = "CancelPlan:cancelPlan-all";
        private readonly IEtisalTroubleTicketsHuaweiService _etisalTTService;
        private readonly ICancelPlanSubscribtionRepository _cancelPlanRepository;
        private readonly IRetentionOfferSubscriptionRepository _retentionOfferSubscriptionRepository;
        private readonly ISegmentRetentionOfferRepository _segmentRetentionOfferRepository;
        private readonly ISmsService _smsService;
        private readonly IAcquisitionPromoCodeLogRepository _acquisitionPromoLogRepository;
        /// <summary>
        /// Each collaborator is fetched from serviceProvider once, at construction, through
        /// extension getters, and kept for the lifetime of this service instance.
        /// </summary>
        public OfferService(IServiceProvider serviceProvider, IMemoryCache memoryCache, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, memoryCache, httpContextAccessor)
        {
            _offerRepository = serviceProvider.GetOfferRepository();
            _attachmentRepository = serviceProvider.GetAttachmentRepository();
            _offeringHuaweiService = serviceProvider.GetOfferingHuaweiService();
            _secondaryPlanRepository = serviceProvider.GetSecondaryPlanRepository();
            _adjustService = serviceProvider.GetAdjustService();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _simInfoService = serviceProvider.GetEsimInformationService();
            _etisalTTService = serviceProvider.GetEtisalTroubleTicketsHuaweiService();
            _clientPlanService = serviceProvider.GetClientPlanService();
            _promissoryNoteRepository = serviceProvider.GetPromissoryNoteRepository();
            _billingHuaweiService = serviceProvider.GetBillingHuaweiService();
            _changePaymentTypeRepository = serviceProvider.GetChangePaymentTypeRepository();
            _clientRepository = serviceProvider.GetClientRepository();
            _cancelPlanRepository = serviceProvider.GetCancelPlanSubscribtionRepository();
            _recurringPaymentRepository = serviceProvider.GetRecurringPaymentRepository();
            _otoOrderRepository = serviceProvider.GetOtoOrderRepository();
            _extraSimRepo = serviceProvider.GetExtraSimOtoOrderRepository();
            _changePlanEligibilityRepository = serviceProvider.GetChangePlanEligibilityRepository();
            _promoOffersService = serviceProvider.GetPromoOffersService();
            _prirenoervice = serviceProvider.GetAlhilaferService();
            _juniorRepository = serviceProvider.GetJuniorBlueLogRepository();
            _clientMsisdnRepository = serviceProvider.GetClientMsisdnRepository();
            _lineTerminationService = serviceProvider.GetLineTerminationService();
            _lineTerminationReasonRepository = serviceProvider.GetLineTerminationReasonRepository();
            _globalSettingsService = serviceProvider.GetGlobalSettingsService();
            _postpondedCreditLimitRepository = serviceProvider.GetPostpondedCreditLimitRepository();
            _retentionOfferSubscriptionRepository = serviceProvider.GetRetentionOfferSubscriptionRepository();
            _segmentRetentionOfferRepository = serviceProvider.GetSegmentRetentionOfferRepository();
            _smsService = serviceProvider.GetSmsService();
            _acquisitionPromoLogRepository = serviceProvider.GetAcquisitionPromoCodeLogRepository();
        }
        #region CRUD
        /// <summary>
        /// Builds the entity from the request, persists it with the acting user id, then loads the
        /// attachment named by the saved TeaserImageId so the returned model carries its file URL;
        /// a null request is rejected before any database work.
        /// </summary>
        public async Task<OfferModel> AddOffer(AddOfferRequest request, int? userId)
        {
            if (request == null) throw new KSAException(KSAExceptionCode.General.NullRequestObject);
            var offer = request.GetOffer();
            offer = await _offerRepository.Add(offer, userId);
            var teaser = await _attachmentRepository.Find(offer.TeaserImageId);
            return new OfferModel(offer, teaser.FileUrl);
        }
        /// <summary>
        /// Loads the existing offer (Offer.NotFound if absent), copies the editable fields onto it,
        /// saves, and looks up the teaser after the update, so a changed TeaserImageId returns the
        /// new image's URL.
        /// </summary>
        public async Task<OfferModel> UpdateOffer(UpdateOfferRequest request, int? userId)
        {
            if (request == null) throw new KSAException(KSAExceptionCode.General.NullRequestObject);
            var offer = await GetOfferFromDb(request.Id);
            UpdateOfferProperties(request, offer);
            await _offerRepository.Update(offer, userId);
            var teaser = await _attachmentRepository.Find(offer.TeaserImageId);
            return new OfferModel(offer, teaser.FileUrl);
        }
        /// <summary>
        /// Same lookup pattern as UpdateOffer without the write: the entity plus its teaser file
        /// URL.
        /// </summary>
        public async Task<OfferModel> GetOffer(int id)
        {
            var offer = await GetOfferFromDb(id);
            var teaser = await _attachmentRepository.Find(offer.TeaserImageId);
            return new OfferModel(offer, teaser.FileUrl);
        }
        /// <summary>
        /// The offer row is deleted first and its teaser attachment second; DeleteOfferAttachment
        /// skips the attachment delete when no attachment exists for that id.
        /// </summary>
        public async Task Delete(int id)
        {
            var offer = await GetOfferFromDb(id);
            await _offerRepository.Delete(offer);
            await DeleteOfferAttachment(offer);
        }
        /// <summary>
        /// A null result from the repository becomes an empty list, so the response never wraps
        /// null.
        /// </summary>
        public async Task<BaseListResponse<OfferGridModel>> GetGrid(OfferParameters parameters)
        {
            var offers = await _offerRepository.GetAll(parameters);
            return new BaseListResponse<OfferGridModel>(offers is null ? new List<OfferGridModel>() :
                offers.Select(o => new OfferGridModel(o)));
        }
        /// <summary>
        /// Totals are computed by the repository over the same filter parameters, counting on
        /// Offer.Id.
        /// </summary>
        public async Task<TotalsBase> GetTotals(OfferParameters parameters) =>
           await _offerRepository.GetTotals<OfferParameters, TotalsBase>(parameters, nameof(Offer.Id));
        #endregion
        #region Mobile App Functions
        /// <summary>
        /// Same lookup as GetOffer, but the model is built for the requested language.
        /// </summary>
        public async Task<MobileOfferModel> GetOfferForMobile(int id, ServiceLanguage language)
        {
            var offer = await GetOfferFromDb(id);
            var teaser = await _attachmentRepository.Find(offer.TeaserImageId);
            return new MobileOfferModel(offer, teaser.FileUrl, language);
        }
        public async Task<BaseListResponse<MobileOfferPreviewModel>> GetOffersForMobile(MobileOfferParameters parameters, ServiceLanguage language)
        {
            return new BaseListResponse<MobileOfferPreviewModel>();
        }
        /// <summary>
        /// Mobile totals come straight from the repository's mobile-specific count over the given
        /// parameters.
        /// </summary>
        public async Task<TotalsBase> GetMobileTotals(MobileOfferParameters parameters) =>
         await _offerRepository.GetOffersForMobileTotals(parameters);
        #endregion
        #region Change Payment Type
        /// <summary>
        /// Throws a KSAException at the first rule the line breaks and returns normally when it may
        /// switch. clientId is read with .Value whenever the current plan is postpaid and
        /// EnablePostpaidCheck is on, so it must have a value on that path.
        /// </summary>
        public async Task ValidateChangePaymentType(ValidateChangePaymentTypeRequest validateChangePayment, int? clientId, ServiceLanguage language)
        {
            // Normalises the number in place on the request object, so the caller's request also
            // holds the stripped number afterwards.
            validateChangePayment.PhoneNumber = validateChangePayment.PhoneNumber.RemoveCountryCode();

            // A number starting with '8' once the country code is removed is rejected outright. In
            // the else-if the period check is awaited before the config flag is tested, so the
            // history repository is queried even when EnableValidateMonthsBetweenRequests is off;
            // only the throw depends on the flag.
            if (validateChangePayment.PhoneNumber.StartsWith('8')) throw new KSAException(KSAExceptionCode.ChangePaymentType.SwitchToPostpaidSim);
            else if (!await IsValidChangePaymentPeriod(validateChangePayment.PhoneNumber)
                && ConfigurationHelper.ChangePaymentType.EnableValidateMonthsBetweenRequests)
                throw new KSAException(KSAExceptionCode.ChangePaymentType.YearAlreadyUsed);

            // The current offering comes from the live offering service and its plan record from
            // the repository; a hybrid plan is refused whatever the configuration says.
            var offeringDTO = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(validateChangePayment.PhoneNumber);
            var primaryPaln = await _primaryPlanRepository.Get(offeringDTO.OfferingId);
            if (primaryPaln.IsHybrid) throw new KSAException(KSAExceptionCode.ChangePaymentType.HybridCantBeSwitched);
            else if (primaryPaln.PaymentType == TorroRex.Entities.Enums.PaymentType.Post_paid && ConfigurationHelper.ChangePaymentType.EnablePostpaidCheck)
            {
                // Activation date is the client's SubscriptionDate. If it is null, monthsEndDate
                // is null, the lifted comparison is false and the months-after-activation rule is
                // skipped. Example: activation at time T with AllowedMonthsAfterActivation = 3
                // blocks requests until T plus three months, provided the flag is on.
                var activationDate = (await _clientRepository.Get(clientId.Value)).SubscriptionDate;
                var monthsEndDate = activationDate?.AddMonths(ConfigurationHelper.ChangePaymentType.AllowedMonthsAfterActivation);
                if (DateTime.UtcNow < monthsEndDate && ConfigurationHelper.ChangePaymentType.EnableValidateMonthsAfterActivation)
                    throw new KSAException(KSAExceptionCode.ChangePaymentType.MonthRequiredAfterActivation);

                // Prefers the promissory note tied to the client's latest order for this number;
                // with no order at all it falls back to any note stored for the msisdn.
                var latestOrder = await _otoOrderRepository.GetClientsLatestOrder(clientId.Value);
                PromissoryNote oldPlanCommitment = latestOrder != null ?
                    await _promissoryNoteRepository.GetPromissoryByMsisdnClientIdAndOrderId(validateChangePayment.PhoneNumber, clientId.Value, latestOrder.OtoOrderId) :
                    await _promissoryNoteRepository.GetPromissoryByClientMsisdn(validateChangePayment.PhoneNumber);

                // Bill history is queried as postpaid because this branch runs only for postpaid
                // plans.
                var invoices = await _billingHuaweiService.QueryBillHistory(new QueryInvoiceRequest
                {
                    PhoneNumber = validateChangePayment.PhoneNumber,
                    PaymentType = TorroRex.Entities.Enums.PaymentType.Post_paid
                });
                // An outstanding promissory note or any pending bill blocks the switch with
                // HasNextPayOnlineTransaction; a null PendingBills collection counts as no pending
                // bills.
                if (oldPlanCommitment != null || (invoices.PendingBills != null && invoices.PendingBills.Any()))
                    throw new KSAException(KSAExceptionCode.ChangePaymentType.HasNextPayOnlineTransaction);
            }
        }
        /// <summary>
        /// Performs the switch itself. It does not repeat the period, hybrid or postpaid rules of
        /// ValidateChangePaymentType; only the eligibility table is checked here. Follow-up work
        /// (extra-SIM deactivation, recurring-payment removal, history) runs only when the offering
        /// service returns "0000"; any other result returns without writing anything.
        /// </summary>
        public async Task ChangePaymentType(ChangePaymentTypeRequest changePaymentType, int clientId, ServiceLanguage language, SessionTokenType sessionTokenType)
        {
            // The whole request is serialised to JSON and logged at trace level before any checks
            // run.
            Logger.LogTrace("@ChangePaymentType/OfferService: Request from FE: {0}",
                JsonSerializer.Serialize(changePaymentType));
            var client = await _clientRepository.Find(clientId);

            if (client == null)
            {
                throw new KSAException(KSAExceptionCode.Client.NotFound);
            }
            changePaymentType.PhoneNumber = changePaymentType.PhoneNumber.RemoveCountryCode();
            var purchasedPrimaryPlan = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(changePaymentType.PhoneNumber);
            var primaryPlans = await GetCachedPrimaryPlans();
            // FirstOrDefault leaves oldPrimaryPlan null when the purchased offering is not in the
            // cached list; the value is passed on to the offering service and read again for the
            // history record.
            var oldPrimaryPlan = primaryPlans.FirstOrDefault(p => p.OfferingId == purchasedPrimaryPlan.OfferingId);
            // Ineligible targets are keyed by the current offering id; if the requested NewOfferId
            // appears among their NotEligibleOfferingId values, the switch is refused before the
            // offering service is called.
            var notEligibleChangePlanType = await _changePlanEligibilityRepository.GetInEligiblePlans(purchasedPrimaryPlan.OfferingId);
            if (notEligibleChangePlanType.Select(p => p.NotEligibleOfferingId).Contains(changePaymentType.NewOfferId)) throw new KSAException(KSAExceptionCode.ChangePaymentType.CanNotBeSwitched);

            var ChangeOffering = new ChangeOffering
            {
                NewOfferId = changePaymentType.NewOfferId,
                PhoneNumber = changePaymentType.PhoneNumber
            };

            var response = await _offeringHuaweiService.ChangePaymentType(ChangeOffering, oldPrimaryPlan, client);
            if (response == "0000")
            {
                // Extra SIMs reported by the SIM information service form the first candidate
                // list; a null response, null list or null entry collapses through the
                // null-conditional chain, and a null list skips deactivation.
                var extraSimInfoResponse = await _simInfoService.GetSimInformation(changePaymentType.PhoneNumber);

                List<string> dependentExtraSims = extraSimInfoResponse?.extraSIMs?.Select(x => x?.ExtraSIM)?.ToList();
                if (dependentExtraSims != null && dependentExtraSims.Any())

                {
                    // When the service reports extra SIMs and the client has purchased-SIM orders,
                    // the list is replaced by the order numbers whose extra SIM is Activated or
                    // Open, so SIMs in any other state are left alone. With no such orders, the
                    // service's own list is used as is.
                    var ordersWithDependentExtraSims = await _otoOrderRepository.GetClientPurchasedSims(clientId, true);
                    if (ordersWithDependentExtraSims != null && ordersWithDependentExtraSims.Any())
                    {
                        dependentExtraSims = ordersWithDependentExtraSims.Where(x => x.ExtraSimActivationStatus == SimActivationStatus.Activated || x.ExtraSimActivationStatus == SimActivationStatus.Open)
                            .Select(x => x.ExtraSimMSISDN).ToList();
                    }
                }
                // Each extra SIM gets a delete-line trouble ticket and, if an extra-SIM order
                // exists for it, has its status set to Cancelled. One try wraps the whole loop, so
                // the first failure stops the remaining SIMs and is logged, and the payment-type
                // change still goes on to completion.
                if (dependentExtraSims != null && dependentExtraSims.Any())
                {
                    try
                    {
                        foreach (var extraSim in dependentExtraSims)
                        {
                            await _etisalTTService.CreateDeleteMyLineTroubleTicket(language, clientId, sessionTokenType, extraSim);
                            var order = await _extraSimRepo.Get(extraSim);
                            if (order != null)
                            {
                                Logger.LogInformation(@$"@ChangePaymentType/OfferingHuaweiService: Updating ExtraSIM {extraSim} status from {order.ActivationStatus} to Canceled ");
                                order.ActivationStatus = SimActivationStatus.Cancelled;
                                await _extraSimRepo.Update(order);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex, @$"@ChangePaymentType/OfferingHuaweiService: Error occurred while deactivating extra sims");
                    }
                }
                // Recurring payments for the client are soft-deleted and the switch is recorded;
                // IsValidChangePaymentPeriod reads the latest AddedDate of this history to space
                // out later requests for the number.
                await _recurringPaymentRepository.SoftDeleteByClientId(clientId);
                await _changePaymentTypeRepository.Add(new ChangePaymentTypeHistory
                {
                    AddedDate = DateTime.UtcNow,
                    PhoneNumber = changePaymentType.PhoneNumber,
                    OldOfferingId = oldPrimaryPlan.OfferingId,
                    NewOfferingId = changePaymentType.NewOfferId
                });
            }
        }
        #endregion
        #region Change Primary Offering
        /// <summary>
        /// Steps run in this order: junior eligibility guard, promo validation, the offering
        /// change, extra-SIM terminations, promo completion, and a postponed credit-limit record
        /// for postpaid targets. Only after those, and only when the offering call returned
        /// non-null, come secondary-plan renewal, the plan event and the blue-customer sync. The
        /// offering service's response string is returned unchanged.
        /// </summary>
        public async Task<string> ChangePrimaryOffering(ChangeOfferingRequest primaryOffering, int clientId
           , ServiceLanguage language, SessionTokenType sessionTokenType)
        {
            primaryOffering.PhoneNumber = primaryOffering.PhoneNumber.RemoveCountryCode();

            var oldOffer = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(primaryOffering.PhoneNumber);
            var NewPrimaryPlan = await _primaryPlanRepository.Get(primaryOffering.NewOfferId);
            var oldPrimaryPlan = await _primaryPlanRepository.Get(oldOffer.OfferingId);

            // A move from a plan that allows juniors to one that allows none is permitted only
            // when every linked junior line is terminated or has no msisdn record. Example: two
            // juniors, one Terminated and one Active, give [true, false], and the change is
            // refused with Offer.IsNotEligible.
            if (oldPrimaryPlan.AllowedJuniorCount > 0 && NewPrimaryPlan.AllowedJuniorCount == 0)
            {
                var juniorPlans = await _juniorRepository.GetByParentMsisdn(primaryOffering.PhoneNumber);
                if (juniorPlans != null && juniorPlans.Any())
                {
                    // A junior counts as terminated when its client msisdn record is missing or
                    // its SubscriberStatus is Terminated.
                    async Task<bool> IsTerminatedJunior(JuniorBlueLog junior)
                    {
                        var juniorMSISDN = await _clientMsisdnRepository.Get(junior.JuniorClienId, junior.JuniorMsisdn);
                        return juniorMSISDN == null || juniorMSISDN.SubscriberStatus == SubscriberStatus.Terminated;
                    }

                    // All junior lookups run concurrently through Task.WhenAll, and the results
                    // come back in the same order as juniorPlans.
                    var terminatedJuniors = await Task.WhenAll(juniorPlans.Select(IsTerminatedJunior));
                    if (terminatedJuniors.Any(status => !status))
                    {
                        throw new KSAException(KSAExceptionCode.Offer.IsNotEligible);
                    }
                }
            }
            #region Promo
            // promoLog stays null without a promo code. Validation happens before the offering
            // change, so if it throws, the line has not been changed yet.
            OffersPromoLog promoLog = null;
            if (!string.IsNullOrEmpty(primaryOffering.PromoCode))
            {
                promoLog = await _promoOffersService.ValidatePromoForChangeOffering(clientId, primaryOffering.PhoneNumber, primaryOffering.PromoCode, primaryOffering.NewOfferId);
            }
            #endregion
            #region Change Offering
            var ChangeOffering = new ChangeOffering
            {
                NewOfferId = primaryOffering.NewOfferId,
                PhoneNumber = primaryOffering.PhoneNumber
            };
            // Extra-SIM terminations and promo completion below run whatever this response is;
            // only the block after the credit-limit record tests it for null.
            var response = await _offeringHuaweiService.ChangePrimaryOffering(ChangeOffering);

            if (primaryOffering.ToBeDeactivatedExtraSimNumbers != null && primaryOffering.ToBeDeactivatedExtraSimNumbers.Any())
            {
                foreach (var extraSim in primaryOffering.ToBeDeactivatedExtraSimNumbers)
                {
                    // Each SIM the caller listed is cancelled as an ExtraSim line with ChooseOffer
                    // false and the reason whose English text is "Other"; if no such reason
                    // exists, FirstOrDefault yields the default id. The reason list is fetched
                    // again on every iteration.
                    var Request = new LineTerminationRequest()
                    {
                        PhoneNumber = extraSim,
                        ChooseOffer = false,
                        LineType = LineTerminationType.ExtraSim,
                        Reason = (await _lineTerminationReasonRepository.GetAll()).Where(r => r.ReasonEn == "Other").Select(r => r.Id).FirstOrDefault()
                    };
                    await _lineTerminationService.CancelNumber(clientId, Request, language);
                }
            }
            #endregion
            if (!string.IsNullOrEmpty(primaryOffering.PromoCode))
            {
                await _promoOffersService.CompleteChangeOfferingForPromo(primaryOffering, promoLog);
            }

            #region Save Credit Limit Record
            //Adding Log to prepare job to update credit limit and calc extra credit
            if (NewPrimaryPlan.PaymentType == PaymentType.Post_paid)
            {
                // The credit-limit record, built from the request, client, old offering id and the
                // new plan's CreditLimit, is written only for postpaid targets. A failure is
                // logged and rethrown, so the caller sees an error even though the offering change
                // has already been requested.
                try
                {
                    await AddpostpondedCreditLimitRecord(new PostpondedCreditLimit(primaryOffering, clientId, oldPrimaryPlan.OfferingId, NewPrimaryPlan.CreditLimit));
                }
                catch (Exception ex)
                {
                    Logger.LogError("Error Loging postponded CreditLimit when change plan ", primaryOffering.PhoneNumber);
                    throw;
                }
            }
            #endregion
            if (response != null)
            {
                // The new plan is looked up in the cached list; when it carries a
                // SecondaryPlanOfferingId, the client's current plan is updated to that secondary
                // offering.
                var primaryPlan = (await GetCachedPrimaryPlans()).Where(p => p.OfferingId == primaryOffering.NewOfferId).FirstOrDefault();
                var secondaryRenewResponse = false;
                if (!string.IsNullOrEmpty(primaryPlan.SecondaryPlanOfferingId))
                {
                    secondaryRenewResponse = await _clientPlanService.UpdateClientCurrentPlan(ChangeOffering.PhoneNumber, primaryPlan.SecondaryPlanOfferingId);
                }
                // A primary-plan event is submitted for every non-null response, whether or not a
                // secondary plan was renewed.
                await _adjustService.SubmitPrimaryPlanEvent(primaryPlan, clientId, primaryOffering.PhoneNumber);
                /////////// Activate and change blue cusotmer ///////////////
                if (NewPrimaryPlan.IsBlue || oldPrimaryPlan.IsBlue)
                {
                    // The action comes from the blue flags and is applied only when the offering
                    // id actually changes: blue to a different blue plan is ChangeOffering,
                    // non-blue to blue is ActivateOffering, and blue to non-blue is
                    // DeactivateOffering. Example: an old plan that is not blue and a new blue
                    // plan give ActivateOffering; re-selecting the same offering skips the call
                    // entirely.
                    var changeAction = PrirenoActionType.NotHandled;
                    if (oldOffer.OfferingId != primaryOffering.NewOfferId)
                    {
                        if (oldPrimaryPlan.IsBlue && NewPrimaryPlan.IsBlue && oldPrimaryPlan.OfferingId != NewPrimaryPlan.OfferingId)
                        {
                            changeAction = PrirenoActionType.ChangeOffering;
                        }
                        if (!oldPrimaryPlan.IsBlue && NewPrimaryPlan.IsBlue)
                        {
                            changeAction = PrirenoActionType.ActivateOffering;
                        }
                        if (oldPrimaryPlan.IsBlue && !NewPrimaryPlan.IsBlue)
                        {
                            changeAction = PrirenoActionType.DeactivateOffering;
                        }
                        await _prirenoervice.ChangeBlueCustomer(primaryOffering.PhoneNumber, primaryOffering.NewOfferId, oldOffer.OfferingId, clientId, changeAction);
                    }
                }
            }
            return response;
        }
        /// <summary>
        /// Writes one postponed credit-limit row and returns whatever the repository returns for
        /// it.
        /// </summary>
        public async Task<PostpondedCreditLimit> AddpostpondedCreditLimitRecord(PostpondedCreditLimit postpondedCreditLimit)
        {
            return await _postpondedCreditLimitRepository.Add(postpondedCreditLimit);
        }
        #endregion
        #region Subscribe New Plan
        /// <summary>
        /// Returns a localised plan only if it is in the cached list, has Start status, has not
        /// expired, is a resident plan and is not multi-SIM; otherwise it returns null, which
        /// NewPlanSubscription treats as ineligible.
        /// </summary>
        private async Task<PrimaryPlanMobile> GetPlan(string offeringId, ServiceLanguage language)
        {
            var primaryPlans = await GetCachedPrimaryPlans();
            var plan = primaryPlans.Where(p => p.OfferingId == offeringId).FirstOrDefault();
            PrimaryPlanMobile result = null;
            if (plan != null && plan.OfferingStatus == OfferingStatus.Start && plan.ExpirationDate >= DateTime.UtcNow && plan.IsResidentPlan && !plan.IsMultiSimPlan)
            {
                result = new PrimaryPlanMobile(plan, language, true);
            }
            return result;
        }
        /// <summary>
        /// Classifies a move from the current plan to the requested one as a downgrade or an
        /// upgrade by price, submits the matching event, and flags whether the current plan still
        /// has an active acquisition promo discount. The offering itself is not changed here.
        /// </summary>
        public async Task<Entities.API.Models.ChangePrimaryOfferingResponse.SubscriptionInNewPlanResponse> NewPlanSubscription(ChangeOfferingRequest primaryOffering, int clientId, ServiceLanguage language)
        {
            var purchasedPrimaryOffering = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(primaryOffering.PhoneNumber.RemoveCountryCode());
            var subscribeNewPlanResponse = new Entities.API.Models.ChangePrimaryOfferingResponse.SubscriptionInNewPlanResponse
            {
                OldPlan = await GetPlan(purchasedPrimaryOffering.OfferingId, language),
                NewPlan = await GetPlan(primaryOffering.NewOfferId, language),
            };
            // Both plans must pass GetPlan's filters; an expired, non-resident or multi-SIM plan
            // on either side throws Offer.IsNotEligible.
            if (subscribeNewPlanResponse.OldPlan == null || subscribeNewPlanResponse.NewPlan == null)
                throw new KSAException(KSAExceptionCode.Offer.IsNotEligible);
            // Only a strictly higher old price is a downgrade; equal prices count as an upgrade.
            // Example: old 99 and new 149 give Upgrade; old 149 and new 99 give Downgrade.
            subscribeNewPlanResponse.ChangePlanStatus = subscribeNewPlanResponse.OldPlan.Price > subscribeNewPlanResponse.NewPlan.Price ?
                ChangePlanStatus.Downgrade :
                ChangePlanStatus.Upgrade;

            if (subscribeNewPlanResponse.ChangePlanStatus == ChangePlanStatus.Downgrade)
            {
                subscribeNewPlanResponse.DeactivatedSimCount = subscribeNewPlanResponse.OldPlan.SimCount - subscribeNewPlanResponse.NewPlan.SimCount;
                subscribeNewPlanResponse.DeactivatedSimCount = 0;
                // The downgrade event describes the new plan (payment type, flags, price cast to
                // float, name, offering id), not the plan being left.
                await _adjustService.SubmitEvent(new AdjustEventPurchasePlanParameters(
                  TorroRex.Entities.Enums.AdjustEvent.DowngradePlan,
                    subscribeNewPlanResponse.NewPlan.PaymentType,
                    subscribeNewPlanResponse.NewPlan.IsHybrid,
                    false,
                    subscribeNewPlanResponse.NewPlan.IsDataPlan,
                    subscribeNewPlanResponse.NewPlan.HasESim,
                    clientId,
                    primaryOffering.PhoneNumber.RemoveCountryCode(),
                    (float)subscribeNewPlanResponse.NewPlan.Price,
                    subscribeNewPlanResponse.NewPlan.DisplayName,
                    subscribeNewPlanResponse.NewPlan.OfferingId));

            }
            else
            {
                subscribeNewPlanResponse.HasExtraSim =
                    subscribeNewPlanResponse.NewPlan.SimCount - subscribeNewPlanResponse.OldPlan.SimCount > 0;
                StringBuilder builder = null;
                // A free-SIM increase takes precedence over a paid-SIM increase when picking the
                // message text; in English the free-SIM text is followed by the new plan's display
                // name.
                if (subscribeNewPlanResponse.NewPlan.FreeSimCount - subscribeNewPlanResponse.OldPlan.FreeSimCount > 0)
                {
                    if (language == ServiceLanguage.EN)
                    {
                        builder = new StringBuilder(ConfigurationHelper.UpgradeMessages.FreeSimEn);
                        builder.Append("Enjoy our " + subscribeNewPlanResponse.NewPlan.DisplayName + "data upgrade.");
                    }
                    else
                    {
                        builder = new StringBuilder(ConfigurationHelper.UpgradeMessages.FreeSimAr);
                        builder.Append(subscribeNewPlanResponse.NewPlan.DisplayName);
                    }
                }
                else if (subscribeNewPlanResponse.NewPlan.PaidSimCount - subscribeNewPlanResponse.OldPlan.PaidSimCount > 0)
                {
                    if (language == ServiceLanguage.EN)
                    {
                        builder = new StringBuilder(ConfigurationHelper.UpgradeMessages.PaidSimEn);
                    }
                    else
                    {
                        builder = new StringBuilder(ConfigurationHelper.UpgradeMessages.PaidSimAR);
                    }
                }
                subscribeNewPlanResponse.Message = builder != null ? builder.ToString() : null;
                subscribeNewPlanResponse.HasExtraSim = false;
                subscribeNewPlanResponse.Message = string.Empty;
                // The upgrade event carries the same new-plan attributes as the downgrade event,
                // with the UpgradePlan type.
                await _adjustService.SubmitEvent(new AdjustEventPurchasePlanParameters(
                   TorroRex.Entities.Enums.AdjustEvent.UpgradePlan,
                    subscribeNewPlanResponse.NewPlan.PaymentType,
                    subscribeNewPlanResponse.NewPlan.IsHybrid,
                    false,
                    subscribeNewPlanResponse.NewPlan.IsDataPlan,
                    subscribeNewPlanResponse.NewPlan.HasESim,
                    clientId,
                    primaryOffering.PhoneNumber.RemoveCountryCode(),
                    (float)subscribeNewPlanResponse.NewPlan.Price,
                    subscribeNewPlanResponse.NewPlan.DisplayName,
                    subscribeNewPlanResponse.NewPlan.OfferingId));
            }


            #region Check AcquisitionDiscountLog existence and promoRemaining months

            // Looks for an Activated acquisition promo log on this number that is bound to the
            // current (old) offering; a null result from the repository short-circuits to null.
            var acquisitionExistance = (await _acquisitionPromoLogRepository.Get(primaryOffering.PhoneNumber.RemoveCountryCode()))?.FirstOrDefault(x => x.Status == AcquisitionPromoCodeStatus.Activated && x.OfferId == purchasedPrimaryOffering.OfferingId);

            if (acquisitionExistance != null)
            {
                // The discount runs from ModifiedDate for DiscountValidityMonths months and counts
                // as active only if more than one day remains. Example: an end 12 hours away is
                // not active, while an end 3 days away is.
                var promoEndDate = acquisitionExistance.ModifiedDate.AddMonths(acquisitionExistance.DiscountValidityMonths);
                if (promoEndDate > DateTime.UtcNow.AddDays(1))
                {
                    subscribeNewPlanResponse.OldPlan.HasActivePromoDiscount = true;
                }
            }

            #endregion

            return subscribeNewPlanResponse;
        }
        #endregion

        #region Change Supplementary Offering
        /// <summary>
        /// Buys a supplementary offering. It validates a promo code or an offer-for-you pick,
        /// optionally logs a retention subscription, calls the offering service, and completes or
        /// clears promo state. On a non-null response it then submits events, optionally renews the
        /// primary plan, and cancels any offering configured to be cancelled when this one is
        /// bought. A promo code takes precedence over IsOfferForYou in both the validate step and
        /// the complete step.
        /// </summary>
        public async Task<ChangeSupplementaryOfferingResponseDTO> ChangeSupplementaryOffering(ChangeOfferingRequest supplementaryOffering, int clientId,
      bool? CallScreenCheckEligibility = null, ServiceLanguage? language = null)
        {
            supplementaryOffering.PhoneNumber = supplementaryOffering.PhoneNumber.RemoveCountryCode();

            #region Promo

            // log holds the promo or offer-for-you validation result; its discount percentage and
            // discounted offer id feed the offering request and the confirmation SMS.
            OffersPromoLog log = null;
            if (!string.IsNullOrEmpty(supplementaryOffering.PromoCode))
            {
                log = await _promoOffersService.ValidatePromoForChangeOffering(clientId, supplementaryOffering.PhoneNumber, supplementaryOffering.PromoCode, supplementaryOffering.NewOfferId);
            }
            else if (supplementaryOffering.IsOfferForYou.HasValue && supplementaryOffering.IsOfferForYou.Value == true)
            {
                log = await _promoOffersService.ValidateOfferForChangeOffering(clientId, supplementaryOffering.PhoneNumber, supplementaryOffering.NewOfferId);
            }
            #endregion
            var BORSUPPOFFERINGLIST = new List<string> { "176208646", "1976208490", "776208441" };
            bool isBOROffer = BORSUPPOFFERINGLIST.Contains(supplementaryOffering.NewOfferId);
            ChangeSupplementaryOfferingResponseDTO response = new ChangeSupplementaryOfferingResponseDTO();

            // log the retention offer subscription if IsRetentionOffer is true
            if (supplementaryOffering.IsRetentionOffer != null && supplementaryOffering.IsRetentionOffer == true)
            {
                // A retention purchase requires the offering to be listed as a segment retention
                // offer, otherwise it throws before anything is bought. The subscription log is
                // written before the offering call is made.
                var retentionOfferingLog = await _segmentRetentionOfferRepository.GetByRetntionOfferingIdAsync(supplementaryOffering.NewOfferId);
                if (retentionOfferingLog == null)
                {
                    throw new KSAException(KSAExceptionCode.SupplementaryOffering.OfferingIdNonExisting);
                }
                var retentionOfferSubscriptionLog = new RetentionOfferSubscriptionLog()
                {
                    clientId = clientId,
                    Msisdn = supplementaryOffering.PhoneNumber,
                    SubscriptionDate = DateTime.UtcNow,
                    RetentionOfferId = supplementaryOffering.NewOfferId,
                    SegmentOfferId = retentionOfferingLog.SegmentOfferId
                };
                await _retentionOfferSubscriptionRepository.Add(retentionOfferSubscriptionLog);
            }
            if (isBOROffer)
            {
                response.OrderId = "123456";
            }
            else
            {
                // Discount percentage and discounted offer id are null when there is no log, and a
                // missing OfferDiscountedPrice becomes 0.
                response = await _offeringHuaweiService.ChangeSupplementaryOffering(new ChangeSupplementaryOfferingRequest(
                    supplementaryOffering, CallScreenCheckEligibility, log?.DiscountPercentage,
                    supplementaryOffering.OfferDiscountedPrice ?? 0, false, log?.DiscountedOfferId));
            }
            #region Complete Promo
            // With a promo code, the promo is completed and a confirmation SMS is sent. With an
            // offer-for-you pick, that flow is completed. Otherwise any redeemed promo for this
            // client, number and offering is deleted, and a failure there is only logged.
            if (!string.IsNullOrEmpty(supplementaryOffering.PromoCode))
            {
                await _promoOffersService.CompleteChangeOfferingForPromo(supplementaryOffering, log);
                await SendPromoCodeAppliedSms(log, language);
            }
            else if (supplementaryOffering.IsOfferForYou.HasValue && supplementaryOffering.IsOfferForYou.Value == true)
            {
                await _promoOffersService.CompleteChangeSuppOfferingForOffer(supplementaryOffering, clientId);
            }
            else
            {
                try
                {
                    await _promoOffersService.DeleteRedeemedPromo(clientId, supplementaryOffering.PhoneNumber, supplementaryOffering.NewOfferId);
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Error @ChangeSupplementaryOffering while deleting redeemed promo for " + supplementaryOffering.PhoneNumber);
                }
            }
            #endregion
            // A null response skips events, renewal and cancel handling but is still returned to
            // the caller.
            if (response != null)
            {

                var supplementaryPlan = await _secondaryPlanRepository.GetByOfferingId(supplementaryOffering.NewOfferId);
                if (supplementaryPlan != null)
                {
                    // Event choice runs packages first, then roaming plans, then a generic add-on
                    // event; an offering missing from the secondary-plan repository gets no event.
                    if (supplementaryPlan.IsPackage)
                    {
                        await _adjustService.SubmitEvent(new AdjustEventPurchasePlanParameters(
                      TorroRex.Entities.Enums.AdjustEvent.PurchaseBundlePackAddOn,
                        supplementaryPlan.PlanType,
                        clientId,
                        supplementaryOffering.PhoneNumber,
                        (float)supplementaryPlan.Price,
                        supplementaryPlan.OfferingName,
                        supplementaryPlan.OfferingId));
                    }
                    else if (supplementaryPlan.PlanType == PlanType.Roaming)
                    {
                        await _adjustService.SubmitEvent(new AdjustEventRoamingSubscribeParameters(
                            TorroRex.Entities.Enums.AdjustEvent.UpgradeRoamingPlan,
                            supplementaryPlan.PlanType,
                            clientId,
                            supplementaryOffering.PhoneNumber,
                            (float)supplementaryPlan.Price,
                            supplementaryPlan.CountryEN,
                            supplementaryPlan.OperatorNameEN,
                            supplementaryPlan.PlanTagNameEN,
                            supplementaryPlan.OfferingName,
                            supplementaryPlan.OfferingId));
                    }
                    else
                    {
                        await _adjustService.SubmitAddOnPlanEvent(supplementaryPlan, clientId, supplementaryOffering.PhoneNumber);
                    }
                }

                // Renewal runs only when IsRenewPrimaryPlan is true; null or false gives false
                // without a call. A successful renewal of a known plan adds a one-time-pass event.
                var secondaryRenewResponse = supplementaryOffering.IsRenewPrimaryPlan == null ? false : supplementaryOffering.IsRenewPrimaryPlan.Value == true ?
              await _clientPlanService.UpdateClientCurrentPlan(supplementaryOffering.PhoneNumber, supplementaryOffering.NewOfferId) : false;

                if (secondaryRenewResponse && supplementaryPlan != null)
                {
                    await _adjustService.SubmitEvent(new AdjustEventPurchasePlanParameters(
                     TorroRex.Entities.Enums.AdjustEvent.PurchaseOneTimePass,
                      supplementaryPlan.PlanType,
                      clientId,
                      supplementaryOffering.PhoneNumber,
                      (float)supplementaryPlan.Price,
                      supplementaryPlan.OfferingName,
                      supplementaryPlan.OfferingId));
                }
                // If the cached cancel table maps the new offering to another offering, that
                // offering is cancelled on the same number; errors are logged and do not fail the
                // purchase.
                try
                {
                    var cancelPlanSubscribtion = await GetCancelPlanSubscribtion(supplementaryOffering.NewOfferId);
                    if (cancelPlanSubscribtion != null)
                    {
                        await _offeringHuaweiService.CancelSupplementaryOffering(new Entities.API.Models.HuaweiModels.CancelOffering
                        {
                            PhoneNumber = supplementaryOffering.PhoneNumber,
                            OfferingId = cancelPlanSubscribtion.CancelOfferingId
                        }, "0");
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError("Error in CancelPlanSubscribtion method:", ex);
                }

            }
            return response;
        }
        #endregion
        #region SMS
        /// <summary>
        /// Sends a bilingual confirmation only when a promo log exists and SMS sending is enabled;
        /// a null or non-AR language gives the English text. Every failure is caught and logged, so
        /// the purchase is unaffected.
        /// </summary>
        private async Task SendPromoCodeAppliedSms(OffersPromoLog log, ServiceLanguage? language)
        {
            try
            {
                if (log == null || !ConfigurationHelper.General.SMSSendingEnable) return;
                var isArabic = language == ServiceLanguage.AR;
                // Validity defaults to 3 months, so the end date is now plus 3 months formatted
                // dd/MM/yyyy. The discount is printed with no decimals, so 15.6 becomes "16", and
                // a missing percentage prints "0".
                var validity = log.Validity ?? 3;
                var communicationEndDate = DateTime.UtcNow.AddMonths(validity);
                var endDateStr = communicationEndDate.ToString("dd/MM/yyyy");
                var discountStr = log.DiscountPercentage?.ToString("0") ?? "0";
                var planNameStr = log.Name ?? (isArabic ? "باقتك" : "your bundle");

                string smsMessage = isArabic
                    ? $"عميلنا العزيز،\nتم استخدام الكود {log.PromoCode} بنجاح، وتم تفعيل خصم {discountStr}% على باقة ({planNameStr})\nالخصم ساري لتاريخ {endDateStr}\nاستمتع بتجربة أقوى مع نوفو تيليكوم! 🚀🔥"
                    : $"Dear customer,\nYour promo code {log.PromoCode} has been successfully applied. A {discountStr}% discount is now active on your ({planNameStr}), valid till {endDateStr}.\nEnjoy the boost with Nuvo Telecom! 🚀🔥";

                await _smsService.Send(log.ClientMsisdn.ToSaudiNationalNumber(), smsMessage);
                Logger.LogInformation("Promo code SMS sent successfully for code {PromoCode} to {Msisdn}, Language: {Language}",
                    log.PromoCode, log.ClientMsisdn, isArabic ? "AR" : "EN");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Failed to send promo code applied SMS for code {PromoCode} to {Msisdn}",
                    log.PromoCode, log.ClientMsisdn);
            }
        }
        #endregion
        #region Utilities
        /// <summary>
        /// Returns every primary plan from one cache entry and loads it from the repository on a
        /// miss, using the configured absolute and sliding expirations in days. When
        /// CachingEnableFreeCache is on, the entry is removed first, so each call reloads from the
        /// repository.
        /// </summary>
        private async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            string key = CLIENT_PRIMARY_PLANS_KEY;
            if (ConfigurationHelper.General.CachingEnableFreeCache)
            {
                // Remove the cache and load the fresh data
                _memoryCache.Remove(key);
            }
            return await _memoryCache.GetOrCreateAsync(key, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(ConfigurationHelper.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(ConfigurationHelper.General.cachingSlidingExpirationDays));
                return await _primaryPlanRepository.GetAll();
            });
        }

        /// <summary>
        /// Follows the same caching pattern for the cancel-plan table; the filter by OfferingId
        /// runs in memory and returns the first match or null.
        /// </summary>
        private async Task<CancelPlanSubscribtion> GetCancelPlanSubscribtion(string offeringId)
        {
            string key = CANCEL_PLAN_SUBSCRIBTION_KEY;
            if (ConfigurationHelper.General.CachingEnableFreeCache)
            {
                // Remove the cache and load the fresh data
                _memoryCache.Remove(key);
            }
           var CancelPlanSubscribtions=await _memoryCache.GetOrCreateAsync(key, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(ConfigurationHelper.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(ConfigurationHelper.General.cachingSlidingExpirationDays));
                return await _cancelPlanRepository.GetAll();
            });
            return CancelPlanSubscribtions.Where(plan => plan.OfferingId == offeringId).FirstOrDefault();  
        }
        /// <summary>
        /// Copies titles, descriptions, contents, active status and teaser id from the request;
        /// every other field of the entity keeps its stored value.
        /// </summary>
        private void UpdateOfferProperties(OfferModelBase offerModel, Offer offer)
        {
            offer.TitleEN = offerModel.TitleEN;
            offer.TitleAR = offerModel.TitleAR;
            offer.DescriptionEN = offerModel.DescriptionEN;
            offer.DescriptionAR = offerModel.DescriptionAR;
            offer.ContentAR = offerModel.ContentAR;
            offer.ContentEN = offerModel.ContentEN;
            offer.ActiveStatus = offerModel.ActiveStatus;
            offer.TeaserImageId = offerModel.TeaserImageId;
        }
        private async Task DeleteOfferAttachment(Offer offer)
        {
            var att = await _attachmentRepository.Find(offer.TeaserImageId);
            if (att != null)
            {
                await _attachmentRepository.Delete(att);
            }
        }
        /// <summary>
        /// Shared by the CRUD and mobile lookups, so a missing id surfaces as Offer.NotFound rather
        /// than as a null entity.
        /// </summary>
        private async Task<Offer> GetOfferFromDb(int id)
        {
            var offer = await _offerRepository.Find(id);
            if (offer == null)
            {
                throw new KSAException(KSAExceptionCode.Offer.NotFound);
            }
            return offer;
        }
        /// <summary>
        /// Returns false while the latest recorded change for this number is within
        /// AllowedMonthsBetweenRequests months, and true when there is no history. Example: a
        /// change recorded at time T with 12 allowed months blocks new requests until T plus 12
        /// months.
        /// </summary>
        private async Task<bool> IsValidChangePaymentPeriod(string phoneNumber)
        {
            var latestChangePaymentRec = await _changePaymentTypeRepository.GetLatestByPhoneNumber(phoneNumber);
            if (latestChangePaymentRec != null)
            {
                var end = latestChangePaymentRec.AddedDate.AddMonths(ConfigurationHelper.ChangePaymentType.AllowedMonthsBetweenRequests);
                if (DateTime.UtcNow < end)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}

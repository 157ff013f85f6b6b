/*
 * Reads and changes a subscriber's primary plan, payment type and add-on offerings through remote
 * services, and posts queued credit-limit changes. Most methods strip the country code from the
 * phone number first. Order and query calls go through the inherited Post with a services path.
 * Eligibility lists come from the sales-app JSON endpoints through PostJson and
 * PostJsonReceiveJson. Local primary and secondary plan tables are kept in the shared memory cache
 * and supply payment type, price and initial-balance flags, so ChangePrimaryOffering,
 * ChangePaymentType and the add-on pricing all depend on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.OfferingServices;
using TorroRex.Entities.Database.Models.XMLResponses.AccountServices;
using TorroRex.Entities.Database.Models.XMLResponses.SubscriberServices;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Common.Extensions;
using Newtonsoft.Json;
using TorroRex.Services.Helpers;
using static TorroRex.Entities.API.Models.HuaweiModels.ChangePaymentToPostpaidModel;
using OfferingServices = TorroRex.Entities.Database.Models.OfferingServices;
using SubscriberServices = TorroRex.Entities.Database.Models.XMLResponses.SubscriberServices;
using AccountServices = TorroRex.Entities.Database.Models.XMLResponses.AccountServices;
using Plan = TorroRex.Entities.Enums.Plan;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// Inherits its HTTP helpers, _config and _memoryCache from the base class; the constructor
    /// resolves every other collaborator from the service provider instead of taking them as
    /// parameters.
    /// </summary>
    public class OfferingHuaweiService : BaseHuaweiService, IOfferingHuaweiService
    {
        private readonly IPrimaryPlanRepository _primaryPlanRepository;

        private readonly ISecondaryPlanRepository _secondaryPlanRepository;
        private readonly ILogger<OfferingHuaweiService> _logger;

        private readonly ISubscriberHuaweiService _subscriberHuaweiService;

        private readonly IGlobalSettingsService _globalSettingsService;
        private readonly IPostpondedCreditLimitRepository _postpondedCreditLimitRepository;

        private const string ALLSUPPLEMENTARYOFFERINGS_CACHE_KEY = "Huawei:AllSupplementaryOfferings";
        private const string ALLAVAILABLEPRIMARYOFFERINGS_CACHE_KEY = "Huawei:AvailablePrimaryOfferings";
        /// <summary>
        /// Cache key under which GetCachedPrimaryPlans keeps the full primary plan table.
        /// </summary>
        private const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";
        /// <summary>
        /// Protected, so derived classes can read or clear the same secondary plan cache entry used
        /// by GetCachedSecondaryPlans.
        /// </summary>
        protected const string SECONDARYPLAN_CACHE_KEY = "secondaryPlanCacheKey";

        public OfferingHuaweiService(IServiceProvider serviceProvider, IMemoryCache memoryCache, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, memoryCache, httpContextAccessor)
        {
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _secondaryPlanRepository = serviceProvider.GetSecondaryPlanRepository();
            _logger = serviceProvider.GetRequiredService<ILogger<OfferingHuaweiService>>();
            _subscriberHuaweiService = serviceProvider.GetSubscriberHuaweiService();
            _globalSettingsService = serviceProvider.GetGlobalSettingsService();
            _postpondedCreditLimitRepository = serviceProvider.GetPostpondedCreditLimitRepository();
        }
        /// <summary>
        /// A null or empty number is sent unchanged. A response with no PrimaryOffering is turned
        /// into an InvalidRequest exception, so callers get either a filled DTO or an exception.
        /// </summary>
        public async Task<PurchasedOfferingDTO> QueryPurchasedPrimaryOffering(string phoneNumber)
        {
            if (!string.IsNullOrEmpty(phoneNumber))
            {
                phoneNumber = phoneNumber.RemoveCountryCode();
            }
            OfferingServices.QueryPurchasedPrimaryOfferingRspMsg purchasedPrimaryOfferings = await Post<OfferingServices.QueryPurchasedPrimaryOffering_Rsp, OfferingServices.QueryPurchasedPrimaryOfferingRspMsg>("apiaccess/OfferingServices/OfferingServices", HuaweiMessageBuilder.PurchasedPrimaryOfferingMessage(phoneNumber), "2", false, false, false);
            if (purchasedPrimaryOfferings.PrimaryOffering == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.InvalidRequest);
            }
            // PurchaseSeq is carried into the DTO because ChangePrimaryOffering must send it back
            // with the change order.
            return new PurchasedOfferingDTO(purchasedPrimaryOfferings.PrimaryOffering.OfferingId.OfferingId,
                purchasedPrimaryOfferings.PrimaryOffering.OfferingId.PurchaseSeq, purchasedPrimaryOfferings.PrimaryOffering.OfferingName,
                purchasedPrimaryOfferings.PrimaryOffering.EffectiveDate, purchasedPrimaryOfferings.PrimaryOffering.ExpireDate,
                purchasedPrimaryOfferings.PrimaryOffering.PaymentType);
        }
        public async Task<string> ChangePrimaryOffering(ChangeOffering primaryOffering)
        {
            if (primaryOffering == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.InvalidRequest);
            }
            // Stripped here because the number is reused in both lookups below and in the
            // submitted change message.
            primaryOffering.PhoneNumber = primaryOffering.PhoneNumber.RemoveCountryCode();
            var currentOffer = await QueryPurchasedPrimaryOffering(primaryOffering.PhoneNumber);
            // The current offering must also exist in the local plan table, because its payment
            // type, hybrid flag and initial-balance flag drive the message below; otherwise
            // PlanDoesntExist is thrown.
            PrimaryPlan primaryPlan = (await GetCachedPrimaryPlans()).FirstOrDefault(p => p.OfferingId == currentOffer.OfferingId);

            if (primaryPlan == null)
            {
                throw new KSAException(KSAExceptionCode.Plan.PlanDoesntExist);
            }

            // Trace: postpaid and not hybrid gives "1"; postpaid hybrid gives "0"; prepaid gives
            // "0".
            string mode = primaryPlan.PaymentType == PaymentType.Postpaid && !primaryPlan.IsHybrid ? "1" : "0";
            // The target offering must appear in the subscriber's eligible list, and its
            // OneTimeCost becomes the price sent with the order.
            var availableOffering = (await QueryAvailablePrimaryOfferings(primaryOffering.PhoneNumber)).FirstOrDefault(x => x.OfferingId == primaryOffering.NewOfferId);
            if (availableOffering == null)
            {
                throw new KSAException(KSAExceptionCode.Offer.AvailablePrimaryOfferingNotExist);
            }
            var offeringPrice = availableOffering.OneTimeCost;
            _logger.LogTrace("Available Primary Offering id {0} with Price {1}.", availableOffering.OfferingId, offeringPrice);
            // decimal.ToInt64 truncates toward zero, so a cost of 12.9 is sent as 12. The
            // initial-balance argument is the negation of the current plan's SendInitialBalance
            // flag. The returned value is the order id from the submit response.
            var changePrimaryResult = await Post<OfferingServices.ChangePrimaryOffering_Rsp,
                OfferingServices.ChangePrimaryOfferingRspMsg>("apiaccess/OfferingServices/OfferingServices",
                HuaweiMessageBuilder.ChangePrimaryOfferingMessage(primaryOffering.PhoneNumber,
                currentOffer.OfferingId, decimal.ToInt64(offeringPrice), currentOffer.PurchaseSeq, primaryOffering.NewOfferId,
                mode, !primaryPlan.SendInitialBalance), "2", false, false, false);
            return changePrimaryResult.SubmitOrderResponse.OrderId;
        }
        /// <summary>
        /// When CachingEnableFreeCache is set, the entry is removed first, so every call reloads
        /// from the repository. Otherwise the table is loaded once and evicted by whichever of the
        /// absolute or sliding expiry, both in days, comes first. An empty table is cached like any
        /// other result.
        /// </summary>
        private async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            string cacheKey = CLIENT_PRIMARY_PLANS_KEY;
            if (General.CachingEnableFreeCache)
            {
                _memoryCache.Remove(cacheKey);
            }
            return await _memoryCache.GetOrCreateAsync(cacheKey, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(General.cachingSlidingExpirationDays));
                return await _primaryPlanRepository.GetAll();
            });
        }
        /// <summary>
        /// Switches the subscriber to the payment type of the plan named by request.NewOfferId. The
        /// caller supplies the currently purchased plan and the client, and the client may be
        /// modified here.
        /// </summary>
        public async Task<string> ChangePaymentType(ChangeOffering request, PrimaryPlan purchasedPrimaryPlan, Client client)
        {
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.InvalidRequest);
            }
            request.PhoneNumber = request.PhoneNumber.RemoveCountryCode();
            PrimaryPlan newPrimaryPlan = (await GetCachedPrimaryPlans()).FirstOrDefault(p => p.OfferingId == request.NewOfferId);

            if (newPrimaryPlan == null)
            {
                throw new KSAException(KSAExceptionCode.Plan.PlanDoesntExist);
            }
            // Trace: a prepaid new-user plan gives 0; every other case gives 1, including a
            // postpaid new-user plan.
            var tccFlag = purchasedPrimaryPlan.IsNewUserPlan && purchasedPrimaryPlan.PaymentType == PaymentType.Prepaid ? 0 : 1;
            _logger.LogTrace("@ChangePaymentType/OfferingHuaweiService: Available Primary Offering id {0} .", purchasedPrimaryPlan.OfferingId);
            // Subscriber details are needed to build the postpaid model. This lookup sits outside
            // the try, so its failures propagate without the error log below.
            var subscriberInfo = await this._subscriberHuaweiService.QuerySubInfo(request.PhoneNumber);
            SubscriberServices.ChangePaymentTypeRspMsg changePaymentResult = null;
            try
            {
                ChangePaymentToPostpaidModel model = null;
                // The postpaid model is built only when the target plan is postpaid; for a prepaid
                // target, null is passed to the message builder.
                if (newPrimaryPlan.PaymentType == PaymentType.Postpaid)
                {
                    var settings = await _globalSettingsService.GetSettings();
                    // A client whose email still holds the placeholder text is given a generated
                    // address built from the client Id. The change is made on the passed object,
                    // so the caller sees it.
                    if (client.Email == "NOT SET")// temp hard coded
                    {
                        client.Email = "APP" + client.Id + "@mobile-operator.example";
                    }
                    model = new ChangePaymentToPostpaidModel(client, subscriberInfo.Subscriber, newPrimaryPlan, settings);

                }
                changePaymentResult = await Post<SubscriberServices.ChangePaymentType_Rsp,
                 SubscriberServices.ChangePaymentTypeRspMsg>("apiaccess/SubscriberServices/SubscriberServices",
                HuaweiMessageBuilder.ChangePaymentTypeMessage(request.PhoneNumber.RemoveCountryCode(),
                purchasedPrimaryPlan.OfferingId, request.NewOfferId, tccFlag, newPrimaryPlan.PaymentType, model), "2", false, false, false);
            }
            catch (KSAException ex) when (ex.Code is KSAExceptionCode.Huawei huaweiCode && huaweiCode == KSAExceptionCode.Huawei.SANotEnough)
            {
                throw new KSAException(KSAExceptionCode.ChangePaymentType.SANotEnough);
            }
            catch (Exception ex)
            {
                // Any other failure is logged and rethrown with its original stack.
                _logger.LogError(ex, "@ChangePaymentType/OfferingHuaweiService: Error occurred while changing payment type");
                throw;
            }
            // Returns the response header return code, not an order id.
            return changePaymentResult.RspHeader.ReturnCode;
        }
        /// <summary>
        /// The eligible list comes from the sales-app endpoint. A missing array yields an empty
        /// list. The Select is deferred, so DTOs are rebuilt on each enumeration, although the
        /// request itself is not sent again.
        /// </summary>
        public async Task<IEnumerable<AvailableOfferingDTO>> QueryAvailablePrimaryOfferings(string phoneNumber)
        {
            phoneNumber = phoneNumber.RemoveCountryCode();
            AvailablePrimaryPlanRequest availablePrimaryPlanRequest = new AvailablePrimaryPlanRequest()
            {
                MSISDN = phoneNumber
            };
            OfferingServices.QueryAvailablePrimaryOfferingRspMsg availablePrimaryOfferings =
                await PostJson<OfferingServices.QueryAvailablePrimaryOffering_Rsp,
                    OfferingServices.QueryAvailablePrimaryOfferingRspMsg>(
                    _config.SalesApp.EligiblePlans, availablePrimaryPlanRequest);
            PrimaryOffering[] rawResult = availablePrimaryOfferings.PrimaryOffering;
            IEnumerable<AvailableOfferingDTO> result = rawResult?.Select(x => new AvailableOfferingDTO(x));
            result ??= new List<AvailableOfferingDTO>();
            return result;
        }
        /// <summary>
        /// Same as the overload above, but MSISDN is null, so the request is not tied to a
        /// subscriber.
        /// </summary>
        public async Task<IEnumerable<AvailableOfferingDTO>> QueryAvailablePrimaryOfferings()
        {
            AvailablePrimaryPlanRequest availablePrimaryPlanRequest = new AvailablePrimaryPlanRequest()
            {
                MSISDN = null
            };
            OfferingServices.QueryAvailablePrimaryOfferingRspMsg availablePrimaryOfferings =
                await PostJson<OfferingServices.QueryAvailablePrimaryOffering_Rsp,
                    OfferingServices.QueryAvailablePrimaryOfferingRspMsg>(
                    _config.SalesApp.EligiblePlans, availablePrimaryPlanRequest);
            PrimaryOffering[] rawResult = availablePrimaryOfferings.PrimaryOffering;
            IEnumerable<AvailableOfferingDTO> result = rawResult?.Select(x => new AvailableOfferingDTO(x));
            result ??= new List<AvailableOfferingDTO>();
            return result;
        }
        /// <summary>
        /// Same caching rules as GetCachedPrimaryPlans, applied to the secondary plan table under
        /// its own key.
        /// </summary>
        public async Task<IEnumerable<SecondaryPlan>> GetCachedSecondaryPlans()
        {
            string cacheKey = SECONDARYPLAN_CACHE_KEY;
            if (General.CachingEnableFreeCache)
            {
                _memoryCache.Remove(cacheKey);
            }
            return await _memoryCache.GetOrCreateAsync(cacheKey, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(General.cachingSlidingExpirationDays));
                return await _secondaryPlanRepository.GetAll();
            });
        }
        /// <summary>
        /// Lists the subscriber's purchased add-ons. Payment type is passed as null because these
        /// records carry none. A missing list yields an empty one.
        /// </summary>
        public async Task<IEnumerable<PurchasedOfferingDTO>> QueryPurchasedSupplementaryOfferings(string phoneNumber)
        {
            if (!string.IsNullOrEmpty(phoneNumber))
            {
                phoneNumber = phoneNumber.RemoveCountryCode();
            }
            OfferingServices.QueryPurchasedSupplementaryOfferingRspMsg purchasedSupplementaryResult = await Post<OfferingServices.QueryPurchasedSupplementaryOffering_Rsp,
                OfferingServices.QueryPurchasedSupplementaryOfferingRspMsg>("apiaccess/OfferingServices/OfferingServices", HuaweiMessageBuilder.PurchasedSupplementaryOfferingMessage(phoneNumber), "2", false, false, false);

            // ToList runs the mapping at once, unlike the deferred primary-offering queries.
            List<PurchasedOfferingDTO> result = purchasedSupplementaryResult.SupplementaryOffering?.Select(x => new PurchasedOfferingDTO(x.OfferingId.OfferingId, x.OfferingId.PurchaseSeq, x.OfferingName, x.EffectiveDate, x.ExpireDate, null)).ToList();
            result ??= new List<PurchasedOfferingDTO>();
            return result;
        }
        /// <summary>
        /// Subscribes to an add-on. The configured delay runs before anything else, including the
        /// null check.
        /// </summary>
        public async Task<ChangeSupplementaryOfferingResponseDTO> ChangeSupplementaryOffering(ChangeSupplementaryOfferingRequest request)
        {
            await Task.Delay(General.DelaySuppOfferSubscription);
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.InvalidRequest);
            }
            request.PhoneNumber = request.PhoneNumber.RemoveCountryCode();

            OfferingServices.ChangeSupplementaryOfferingRspMsg response;
            response = await Post<OfferingServices.ChangeSupplementaryOffering_Rsp,
                OfferingServices.ChangeSupplementaryOfferingRspMsg>("apiaccess/OfferingServices/OfferingServices",
                   HuaweiMessageBuilder.ChangeSupplementaryOfferingMessage(request.PhoneNumber, request.NewOfferId, decimal.ToInt64(await GetOfferingPrice(request)),
                   "0", "A", await SendInitialBalance(request), request.DiscountOfferingId), "2", false, false, false);
            var result = new ChangeSupplementaryOfferingResponseDTO();
            result.OrderId = response.SubmitOrderResponse.OrderId;
            return result;
        }
        /// <summary>
        /// The caller supplies price and initial-balance flag directly. The phone number is not
        /// stripped, the request is not null-checked and no discount offering id is sent.
        /// </summary>
        public async Task<ChangeSupplementaryOfferingResponseDTO> ChangeSupplementaryMainOffering(ChangeSupplementaryOfferingRequest request, long price, bool sendInitialBalance)
        {
            OfferingServices.ChangeSupplementaryOfferingRspMsg response;
            response = await Post<OfferingServices.ChangeSupplementaryOffering_Rsp,
                OfferingServices.ChangeSupplementaryOfferingRspMsg>("apiaccess/OfferingServices/OfferingServices",
                   HuaweiMessageBuilder.ChangeSupplementaryOfferingMessage(request.PhoneNumber, request.NewOfferId, price,
                   "0", "A", sendInitialBalance, null), "2", false, false, false);
            var result = new ChangeSupplementaryOfferingResponseDTO();
            result.OrderId = response.SubmitOrderResponse.OrderId;
            return result;
        }
        /// <summary>
        /// Price precedence: an offer-for-you, retention or promo request uses its
        /// DiscountedOfferPrice converted with the HuaweiModelToPriceFactor setting.
        /// </summary>
        private async Task<decimal> GetOfferingPrice(ChangeSupplementaryOfferingRequest request)
        {
            decimal offerPrice = default;
            // IsRetentionOffer is compared with true, so a null value counts as false.
            if (request.IsOfferForYou || request.IsRetentionOffer == true || request.IsPromo) // discounted offers according to their conditions
            {
                var settings = await _globalSettingsService.GetSettings();
                offerPrice = (decimal)request.DiscountedOfferPrice.ConvertToHuaweiPrice(settings[SettingsType.HuaweiModelToPriceFactor]);
            }
            else
            {
                // If the local secondary plan's name contains "blue" in any case, or its type is
                // SecondaryBlueProduct, its stored Price is returned as is, with no factor
                // conversion and no eligibility call.
                var secondaryPlan = (await GetCachedSecondaryPlans()).FirstOrDefault(x => x.OfferingId == request.NewOfferId);
                if (secondaryPlan != null && secondaryPlan.OfferingName.ToLower().Contains("blue"))
                    return secondaryPlan.Price;
                if (secondaryPlan != null && secondaryPlan.PlanType == Plan.PlanType.SecondaryBlueProduct)
                    return secondaryPlan.Price;
                // Otherwise the price is the one-time cost from QuerySupplementaryOffering, which
                // throws NotFound if the offering is not eligible for this number.
                var supplementaryOfferingResult = await QuerySupplementaryOffering(request.NewOfferId, request.PhoneNumber, request.CallScreenCheckEligibility);
                if (request.IsPromo && request.PromoDiscountPercentage.HasValue && request.PromoDiscountPercentage.Value > decimal.Zero)
                    offerPrice = supplementaryOfferingResult.OneTimeCost.ApplyDiscount(request.PromoDiscountPercentage.Value);
                else
                    offerPrice = supplementaryOfferingResult.OneTimeCost;
            }
            return offerPrice;
        }
        /// <summary>
        /// Returns false for an offer-for-you request whose discounted price is zero, and false
        /// when the feature is disabled globally. Otherwise it takes the local secondary plan's
        /// SendInitialBalance flag, or false if no plan matches the offering id.
        /// </summary>
        private async Task<bool> SendInitialBalance(ChangeSupplementaryOfferingRequest request)
        {
            bool sendInitialBalance = false;
            if (request.IsOfferForYou && request.DiscountedOfferPrice == decimal.Zero)
            {
                return sendInitialBalance;
            }
            if (!DisabledServices.IsSendInitialBalanceDisabled)
            {

                var secondaryPlan = (await GetCachedSecondaryPlans()).FirstOrDefault(x => x.OfferingId == request.NewOfferId);
                if (secondaryPlan != null)
                {
                    sendInitialBalance = secondaryPlan.SendInitialBalance;
                }
            }
            return sendInitialBalance;
        }
        /// <summary>
        /// Any failure, in the request or in mapping, is logged at trace level and swallowed, and
        /// an empty list is returned, so callers cannot tell a failure from an empty eligibility
        /// list. PrimaryOffer is passed through as a filter and may be null.
        /// </summary>
        public async Task<IEnumerable<AvailableOfferingDTO>> QueryAvailableSupplementaryOfferings(string phoneNumber, string PrimaryOffer = null)
        {
            List<AvailableOfferingDTO> supplementaryOfferings = new List<AvailableOfferingDTO>();
            if (!string.IsNullOrEmpty(phoneNumber))
            {
                phoneNumber = phoneNumber.RemoveCountryCode();
            }
            var availableOfferingFilter = new AvailableOfferingFilter();
            availableOfferingFilter.MSISDN = phoneNumber;
            availableOfferingFilter.PrimaryOffer = PrimaryOffer;
            try
            {
                List<SalesAppSupplementaryOfferingResponse> rawResult = await PostJsonReceiveJson<List<SalesAppSupplementaryOfferingResponse>>(_config.SalesApp.EligibleAddons, availableOfferingFilter);
                try
                {
                    // Mapping uses ToList so that errors surface inside this try. On a mapping
                    // error the list stays as the empty one created above.
                    supplementaryOfferings = rawResult?.Select(x => MapToAvailableOfferingDTO(x)).ToList() ?? new List<AvailableOfferingDTO>();
                }
                catch (Exception ex)
                {
                    _logger.LogTrace(ex, "Error QueryAvailableSupplementaryOffering while mapping the response DTO", Array.Empty<object>());
                }
            }
            catch (Exception ex)
            {
                _logger.LogTrace(ex, "Error QueryAvailableSupplementaryOffering EligibleAddons sales app");
            }
            return supplementaryOfferings;
        }

        /// <summary>
        /// Makes up to three attempts. The first two failures are logged at trace level and the
        /// call is retried. An exception from the third attempt propagates to the caller.
        /// </summary>
        public async Task<IEnumerable<SupplementaryOfferingDTO>> QueryAllSupplementaryOfferings()
        {
            List<SupplementaryOfferingDTO> allSupplementaryOfferings;
            try
            {
                allSupplementaryOfferings = await QueryAllSupplementaryOfferingsInternally();
            }
            catch (Exception ex)
            {
                _logger.LogTrace(ex, "Error QueryAvailableSupplementaryOffering EligibleAddons sales app");
                try
                {
                    allSupplementaryOfferings = await QueryAllSupplementaryOfferingsInternally();
                }
                catch (Exception ex2)
                {
                    _logger.LogTrace(ex2, "Error QueryAvailableSupplementaryOffering EligibleAddons sales app for second call.");
                    allSupplementaryOfferings = await QueryAllSupplementaryOfferingsInternally();
                }
            }
            // QueryAllSupplementaryOfferingsInternally returns a list rather than null, so the
            // fallback only guards that contract.
            return allSupplementaryOfferings ?? new List<SupplementaryOfferingDTO>();
        }

        /// <summary>
        /// Sends a filter with no MSISDN or primary offer set. A null or empty reply yields an
        /// empty list.
        /// </summary>
        private async Task<List<SupplementaryOfferingDTO>> QueryAllSupplementaryOfferingsInternally()
        {
            List<SupplementaryOfferingDTO> allSupplementaryOfferings = new List<SupplementaryOfferingDTO>();
            var availableOfferingFilter = new AvailableOfferingFilter();
            List<SalesAppSupplementaryOfferingResponse> rawResult =
                await PostJsonReceiveJson<List<SalesAppSupplementaryOfferingResponse>>(
                    _config.SalesApp.EligibleAddons, availableOfferingFilter);
            if (rawResult != null && rawResult.Any())
            {
                var offerings = rawResult.Select(x => MapToSupplementaryOfferingDTO(x));
                allSupplementaryOfferings.AddRange(offerings);
            }
            return allSupplementaryOfferings;
        }
        /// <summary>
        /// When CallScreenCheckEligibility is explicitly false, the remote check is skipped and the
        /// DTO comes from the local plan, priced at its stored Price and expiring one month from
        /// now in UTC.
        /// </summary>
        public async Task<SupplementaryOfferingDTO> QuerySupplementaryOffering(string offeringId, string phoneNumber = null, bool? CallScreenCheckEligibility = null)
        {
            if (CallScreenCheckEligibility.HasValue && !CallScreenCheckEligibility.Value)
            {
                var secondaryPlan = await _secondaryPlanRepository.Get(offeringId);
                return new SupplementaryOfferingDTO
                {
                    OfferingId = secondaryPlan.OfferingId,
                    OneTimeCost = secondaryPlan.Price,
                    ExpirationDate = DateTime.UtcNow.AddMonths(1),
                };
            }
            // A null or true flag fetches the eligible list for the number, which is not stripped
            // here, and picks the entry whose Id matches. An empty list or no match throws
            // NotFound.
            var availableOfferingFilter = new AvailableOfferingFilter();
            availableOfferingFilter.MSISDN = phoneNumber;
            List<SalesAppSupplementaryOfferingResponse> rawRes = await PostJsonReceiveJson<List<SalesAppSupplementaryOfferingResponse>>(_config.SalesApp.EligibleAddons, availableOfferingFilter);
            if (rawRes != null && rawRes.Any())
            {
                SalesAppSupplementaryOfferingResponse supplementaryOffering = rawRes.FirstOrDefault(o => o.Id == offeringId);
                if (supplementaryOffering != null) return MapToSupplementaryOfferingDTO(supplementaryOffering);
            }
            throw new KSAException(KSAExceptionCode.SupplementaryOffering.NotFound);
        }
        /// <summary>
        /// mode defaults to "0" and is passed unchanged to the cancel message. The phone number is
        /// stripped only when non-empty.
        /// </summary>
        public async Task<ChangeSupplementaryOfferingResponseDTO> CancelSupplementaryOffering(CancelOffering cancelOffering, string mode = "0")
        {
            if (!string.IsNullOrEmpty(cancelOffering.PhoneNumber))
            {
                cancelOffering.PhoneNumber = cancelOffering.PhoneNumber.RemoveCountryCode();
            }

            OfferingServices.ChangeSupplementaryOfferingRspMsg response;
            response = await Post<OfferingServices.ChangeSupplementaryOffering_Rsp,
                OfferingServices.ChangeSupplementaryOfferingRspMsg>("apiaccess/OfferingServices/OfferingServices",
                   HuaweiMessageBuilder.CancelSupplementaryOfferingMessage(cancelOffering.PhoneNumber, cancelOffering.OfferingId, mode), "2", false, false, false);
            var result = new ChangeSupplementaryOfferingResponseDTO();
            // Null-conditional access means a response without a submit section gives a null
            // OrderId rather than an exception.
            result.OrderId = response?.SubmitOrderResponse?.OrderId;
            return result;
        }
        /// <summary>
        /// An OfferingStatus of "R" maps to Retention, and any other value, null included, maps to
        /// Promotion. A missing expiry becomes DateTime.MaxValue, so it compares later than any
        /// real date.
        /// </summary>
        private AvailableOfferingDTO MapToAvailableOfferingDTO(SalesAppSupplementaryOfferingResponse x)
        {
            AvailableOfferingDTO supplementaryOffering = new AvailableOfferingDTO()
            {
                OfferingId = x.Id,
                OfferingName = x.NameEn,
            };
            supplementaryOffering.OfferingStatus = x.OfferingStatus == "R" ? OfferingStatus.Retention : OfferingStatus.Promotion;
            supplementaryOffering.ExpirationDate = x.ExpireDate ?? DateTime.MaxValue;
            supplementaryOffering.MonthlyCost = x.MonthlyCost;
            supplementaryOffering.OneTimeCost = x.OneTimeCost;
            return supplementaryOffering;
        }
        /// <summary>
        /// Uses the same field rules as MapToAvailableOfferingDTO for the other DTO type, so the
        /// two mappers must change together.
        /// </summary>
        private SupplementaryOfferingDTO MapToSupplementaryOfferingDTO(SalesAppSupplementaryOfferingResponse x)
        {
            SupplementaryOfferingDTO supplementaryOfferingDTO = new SupplementaryOfferingDTO
            {
                OfferingId = x.Id,
                OfferingName = x.NameEn,
                OfferingStatus = (x.OfferingStatus == "R" ? OfferingStatus.Retention : OfferingStatus.Promotion),
                ExpirationDate = x.ExpireDate ?? DateTime.MaxValue,
                MonthlyCost = x.MonthlyCost,
                OneTimeCost = x.OneTimeCost,
            };
            return supplementaryOfferingDTO;
        }

        /// <summary>
        /// Posts every postponed credit-limit record in the New state. Each record is handled on
        /// its own, so one failure does not stop the loop. Settings are read per record for the
        /// price factor.
        /// </summary>
        public async Task ChangeCreditLimit()
        {
            _logger.LogTrace("Change CreditLimit Service Start..");
            var postpondedCreditLimits = await _postpondedCreditLimitRepository.GetReadyRecords(PostpondedCreditLimitStatus.New);
            foreach (var record in postpondedCreditLimits)
            {
                ChangeCreditLimitRspMsg CreditResponse = null;
                try
                {
                    var settings = await _globalSettingsService.GetSettings();
                    CreditResponse = await Post<AccountServices.ChangeCreditLimit_Rsp,
                   AccountServices.ChangeCreditLimitRspMsg>("apiaccess/AccountServices/AccountServices",
                   HuaweiMessageBuilder.ChangeAccountCreditLimit(record.Msisdn, 
                   (decimal)record.NewCreditLimit.ConvertToHuaweiPrice(settings[SettingsType.HuaweiModelToPriceFactor])), "2", false, false, false);
                    // Marked Posted only after the remote call returns, so a record is not
                    // reposted on the next run.
                    record.Status = PostpondedCreditLimitStatus.Posted;
                    await _postpondedCreditLimitRepository.Update(record);
                    _logger.LogTrace("CreditLimit changed Successfully");
                }
                catch (Exception ex)
                {
                    // If the remote call had already returned, the failure came later, most likely
                    // from Update, so the record is still marked Posted and saved again. Otherwise
                    // it is marked Error. An exception from Update in this block leaves the method
                    // and ends the loop.
                    if (CreditResponse != null)
                    {
                        record.Status = PostpondedCreditLimitStatus.Posted;
                        await _postpondedCreditLimitRepository.Update(record);
                        _logger.LogTrace("CreditLimit changed Successfully");
                    }
                    else
                    {
                        record.Status = PostpondedCreditLimitStatus.Error;
                        await _postpondedCreditLimitRepository.Update(record);
                        _logger.LogError($"error while log postponded CreditLimit record " + ex.Message + " ");
                    }
                }
            }
        }
    }
}

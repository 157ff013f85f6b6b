/*
 * Runs a referral flow: deciding whether a subscriber may refer, creating unique referral codes,
 * applying or cancelling a code on a referred customer's order, and listing a referrer's joiner
 * slots with their bonuses. Applying a code finds the code owner, reads the owner's purchased
 * primary offering from the Huawei offering service, and takes the discount from that owner's
 * referral info rows or from default referral offers. It then prices the order through the utility
 * service and writes an Active log row. Cancelling adds a Cancelled copy of the latest log instead
 * of editing it. Primary plans and client referral info are read through the shared memory cache.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Common.Helpers;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OrderSummaryModels;
using TorroRex.Entities.API.Models.ReferralCode.DTO;
using TorroRex.Entities.API.Models.ReferralCode.RequestModels;
using TorroRex.Entities.API.Models.ReferralCode.ResponseModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class ReferralCodeLogService : BaseService, IReferralCodeLogService
    {
        private readonly IReferralCodeLogRepository _referralLogRepository;
        private readonly IClientMsisdnRepository _ClientMsisdnRepository;
        private readonly IClientRepository _ClientRepository;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly IReferralCodeBonusRepository _BonusRepository;
        private readonly IUtilityHuaweiService _utilityHuaweiService;
        private readonly ICommitmentService _commitmentService;
        private readonly IClientReferralCodeInfoRepository _clientReferralCode;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly IReferralCodeOffersRepository _referralOffersRepository;
        private readonly ISubscriberHuaweiService _subscriberHuaweiService;

        /// <summary>
        /// Keys into the injected memory cache. The primary-plan entry is removed before each read
        /// when free caching is enabled; the client-info entry never is.
        /// </summary>
        private const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";
        private const string MGM_CLIENT_INFO_KEY = "MGMClientInfo:MGMClientInfo-all";
        public ReferralCodeLogService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _referralLogRepository = serviceProvider.GetReferralCodeLogRepository();
            _ClientMsisdnRepository = serviceProvider.GetClientMsisdnRepository();
            _ClientRepository = serviceProvider.GetClientRepository();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _BonusRepository = serviceProvider.GetReferralCodeBonusRepository();
            _utilityHuaweiService = serviceProvider.GetUtilityHuaweiService();
            _commitmentService = serviceProvider.GetCommitmentService();
            _clientReferralCode = serviceProvider.GetClientReferralCodeInfoRepository();
            _offeringHuaweiService = serviceProvider.GetOfferingHuaweiService();
            _referralOffersRepository = serviceProvider.GetReferralCodeOffersRepository();
            _subscriberHuaweiService = serviceProvider.GetSubscriberHuaweiService();

        }

        /// <summary>
        /// A client is eligible when their subscription date is at least one month before the
        /// current UTC time. If no date is stored, the method tries to fill it from the
        /// subscriber's EffectiveDate and save it. For example, a date of the 10th of one month
        /// checked on the 15th of the next compares against the 15th of the previous month, so the
        /// client is eligible.
        /// </summary>
        public async Task<ReferralEligibiltyRsp> IsEligibleToReferr(string msisdn, int clientId)
        {
            if (string.IsNullOrEmpty(msisdn))
                throw new KSAException(KSAExceptionCode.ClientMSISDN.NotFound);

            // The number loses its country code before it is sent to the subscriber query.
            msisdn = msisdn.RemoveCountryCode();
            var client = await _ClientRepository.Get(clientId);
            if (client == null)
                throw new KSAException(KSAExceptionCode.Client.NotFound);

            if (client.SubscriptionDate == null)
            {
                // Any failure in the lookup or the save is swallowed. The date then stays null and
                // the client is reported as not eligible rather than getting an error.
                try
                {
                    var request = new QuerySubscriberAllInformationRequest(msisdn, false);
                    var subscriberResult = await _subscriberHuaweiService.QuerySubscriberAllInfo(request);
                    var effectiveDateStr = subscriberResult?.Subscriber?.EffectiveDate;
                    if (!string.IsNullOrEmpty(effectiveDateStr))
                    {

                        var effectiveDate = effectiveDateStr.ConvertHuaweiDateToDateTime();
                        client.SubscriptionDate = effectiveDate;
                        await _ClientRepository.Update(client);
                    }
                }
                catch (Exception)
                {
                }
            }

            // A null SubscriptionDate already makes the lifted comparison false, and the explicit
            // null test states that case.
            bool eligible = client.SubscriptionDate != null && client.SubscriptionDate <= DateTime.UtcNow.AddMonths(-1);
            return new ReferralEligibiltyRsp { Eligible = eligible };
        }

        /// <summary>
        /// Resolves the code owner, chooses a discount, enforces the usage cap, prices the order
        /// and writes an Active log. Every exception is logged and then rethrown unchanged.
        /// </summary>
        public async Task<ReferralCodeDTO> ApplyReferralCode(ReferralCodeReq request, int clientId, ServiceLanguage language)
        {
            try
            {
                int DiscountPercentage = 0;
                string PrimaryOfferingId = request.PrimaryOfferingId;
                // The code is trimmed once here, so both the owner lookup and the stored log use
                // the trimmed form.
                request.Code = request.Code.Trim();

                var offeringInfo = await _primaryPlanRepository.Get(PrimaryOfferingId);
                if (offeringInfo == null)
                    throw new KSAException(KSAExceptionCode.Plan.NotFound);

                // Referred numbers whose local form starts with '8' are rejected.
                // ElementAtOrDefault returns '\0' for an empty string, so an empty number passes
                // this check.
                if (request.PhoneNumber.RemoveCountryCode().ElementAtOrDefault(0) == '8')
                    throw new KSAException(KSAExceptionCode.ReferralCode.NumberNotEligible);

                var clientMsisdn = await _ClientMsisdnRepository.GetClientByReferralCode(request.Code);
                if (clientMsisdn == null)
                    throw new KSAException(KSAExceptionCode.ReferralCode.Invalid);

                var clientRecord = await _ClientRepository.Get(clientMsisdn.ClientId);
                if (clientRecord == null)
                    throw new KSAException(KSAExceptionCode.Client.NotFound);

                // These are the owner's referral info rows, keyed by the owner's phone number.
                // Their count and contents decide which discount rule applies below.
                var clientReferral = await _clientReferralCode.Get(clientMsisdn.PhoneNumber);
                var MgmServiceNumberPrimaryOffer = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(clientMsisdn.PhoneNumber);
                // The owner's current primary offering must match a cached plan, because its
                // payment type selects the default offer. No match throws Offer.NotFound.
                var ServiceNumberprimaryPlan = (await GetCachedPrimaryPlans()).Where(p => Equals(p.OfferingId, MgmServiceNumberPrimaryOffer?.OfferingId)).FirstOrDefault();

                if (ServiceNumberprimaryPlan == null)
                    throw new KSAException(KSAExceptionCode.Offer.NotFound);
                // There are three cases. With no rows, the default offer for the owner's payment
                // type applies, and the discount is 0 if there is none. With exactly one row that
                // has no offering id, that row's discount covers every offering. Otherwise a row
                // for the requested offering is required.
                if (clientReferral.Count() == 0)
                {
                    var listRefarralOffers = (await _referralOffersRepository.GetAll()).ToList();
                    DiscountPercentage = ServiceNumberprimaryPlan.PaymentType == PaymentType.Subscription ?
                        listRefarralOffers.Where(a => a.PaymentType == PaymentType.Subscription && a.IsDefault == true).Select(a => a.DiscountPercentage).FirstOrDefault() :
                        listRefarralOffers.Where(a => a.PaymentType == PaymentType.OneTime && a.IsDefault == true).Select(a => a.DiscountPercentage).FirstOrDefault();
                }
                else if (clientReferral.Count() == 1 && clientReferral.All(p => string.IsNullOrEmpty(p.PrimaryOfferingId)))
                    DiscountPercentage = clientReferral.FirstOrDefault().DiscountPercentage;
                else
                {
                    var ClientOffer = clientReferral.Where(p => Equals(p.PrimaryOfferingId, request.PrimaryOfferingId)).FirstOrDefault();
                    if (ClientOffer == null)
                        throw new KSAException(KSAExceptionCode.ReferralCode.OfferNotEligible);
                    DiscountPercentage = ClientOffer.DiscountPercentage;
                }

                // Only Submitted logs for this code are counted. A release date more than a year
                // in the past also ends applying codes. ReleaseDate must parse as yyyyMMddHHmmss,
                // or ParseExact throws.
                var logs = await _referralLogRepository.Get(request.Code, (int)ReferralCodeStatus.Submitted);
                // The cap compares the Submitted count with five.
                if ((General.ReleaseDate != null && DateTime.ParseExact(General.ReleaseDate.Trim(), "yyyyMMddHHmmss", null) <= DateTime.UtcNow.AddYears(-1)) || logs.Count() == 5)
                    throw new KSAException(KSAExceptionCode.ReferralCode.LimitReached);

                // The discount amount is the price minus the discounted price. For example, a
                // price of 100 with a discounted price of 80 gives an amount of 20.
                decimal discountedPrice = offeringInfo.Price.ApplyDiscount(decimal.Parse(DiscountPercentage.ToString()));
                decimal discountAmount = offeringInfo.Price - discountedPrice;

                int order = 0;
                // The bonus tier follows this referral's position. Two Submitted logs give order
                // 3, so bonus row 3 is read.
                order = logs.Count() + 1;
                var bonus = await _BonusRepository.Get(order);

                // The order summary is recalculated with the chosen percentage for the referred
                // client, and its fields fill the response.
                var orderSummary = await _utilityHuaweiService.OrderSummary(new CalOneOffFeeRequest()
                {
                    PhoneNumber = request.PhoneNumber,
                    PrimaryOfferingId = PrimaryOfferingId,
                    IsMNP = request.IsMNP,
                    ExtraSimCount = request.ExtraSimCount,
                    DiscountPercentage = DiscountPercentage,
                    CommitmentId = request?.CommitmentId ?? 0,
                }, language, clientId);

                // The row is written as Active. Both the cap count above and GetAppliedLogForOrder
                // look only at Submitted rows.
                await _referralLogRepository.Add(new ReferralCodeLog()
                {
                    AddedDate = DateTime.UtcNow,
                    ClientId = clientMsisdn.ClientId,
                    Msisdn = clientMsisdn.PhoneNumber,
                    RefferalCode = request.Code,
                    OfferId = PrimaryOfferingId,
                    ReferredPrice = offeringInfo.Price,
                    ReferredDiscountAmount = discountAmount,
                    Status = ReferralCodeStatus.Active,
                    ReferredClientId = clientId,
                    ReferredClientMsisdn = request.PhoneNumber,
                    BonusBalance = bonus.BonusAmount
                });

                return new ReferralCodeDTO
                {
                    discount = discountAmount,
                    percentage = DiscountPercentage,
                    isPromoCode = false,
                    DepositText = orderSummary.DepositText,
                    PriceToPay = orderSummary.PriceToPay,
                    ReceiptFields = orderSummary.ReceiptFields,
                    Totals = orderSummary.Totals
                };

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while Appling Referral Code");
                // A bare throw keeps the original exception and stack for the caller after
                // logging.
                throw;
            }
        }
        /// <summary>
        /// Only the latest log for this code and phone number counts. It must be Active and belong
        /// to the calling client. In every other case Invalid is thrown, and the catch below logs
        /// it.
        /// </summary>
        public async Task<ReferralCodeDTO> CancelReferralCode(ReferralCodeReq request, int clientId, ServiceLanguage language)
        {
            try
            {
                request.Code = request.Code.Trim();
                var latestlog = await _referralLogRepository.GetLastByCode(request.Code, request.PhoneNumber);
                if (latestlog != null && latestlog.Status == ReferralCodeStatus.Active && latestlog.ReferredClientId == clientId)
                {
                    // Pricing again with a zero discount returns the order summary to full price.
                    var orderSummary = await _utilityHuaweiService.OrderSummary(new CalOneOffFeeRequest()
                    {
                        PhoneNumber = request.PhoneNumber,
                        PrimaryOfferingId = request.PrimaryOfferingId,
                        IsMNP = request.IsMNP,
                        ExtraSimCount = request.ExtraSimCount,
                        DiscountPercentage = 0,//operate as markup removing 
                        CommitmentId = request?.CommitmentId ?? 0,
                    }, language, clientId);

                    // A new Cancelled row copies the Active one, so the latest log becomes
                    // Cancelled and a repeated cancel fails the Active check.
                    await _referralLogRepository.Add(new ReferralCodeLog()
                    {
                        AddedDate = DateTime.UtcNow,
                        ClientId = latestlog.ClientId,
                        Msisdn = latestlog.Msisdn,
                        RefferalCode = latestlog.RefferalCode,
                        OfferId = latestlog.OfferId,
                        ReferredPrice = latestlog.ReferredPrice,
                        ReferredDiscountAmount = latestlog.ReferredDiscountAmount,
                        Status = ReferralCodeStatus.Cancelled,
                        ReferredClientId = latestlog.ReferredClientId,
                        ReferredClientMsisdn = latestlog.ReferredClientMsisdn,
                        BonusBalance = latestlog.BonusBalance
                    });

                    return new ReferralCodeDTO
                    {
                        DepositText = orderSummary.DepositText,
                        PriceToPay = orderSummary.PriceToPay,
                        ReceiptFields = orderSummary.ReceiptFields,
                        Totals = orderSummary.Totals
                    };
                }

                throw new KSAException(KSAExceptionCode.ReferralCode.Invalid);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while Canceling Referral Code");
                throw;
            }
        }

        /// <summary>
        /// The default percentage comes from the owner's plan payment type. It is overridden by the
        /// first cached referral info row whose ClientId matches, so a changed override shows only
        /// once the cache entry is refreshed.
        /// </summary>
        public async Task<MembersDetailsResponse> MembersDetails(int clienId, ServiceLanguage language)
        {
            int discountPercentage = 0;
            var clientCode = await _ClientMsisdnRepository.Get(clienId);
            if (clientCode == null || string.IsNullOrEmpty(clientCode.referralcode))
                throw new KSAException(KSAExceptionCode.ReferralCode.NotGenerated);

            var MgmServiceNumberPrimaryOffer = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(clientCode.PhoneNumber);
            var ServiceNumberprimaryPlan = (await GetCachedPrimaryPlans()).Where(p => Equals(p.OfferingId, MgmServiceNumberPrimaryOffer?.OfferingId)).FirstOrDefault();

            if (ServiceNumberprimaryPlan == null)
                throw new KSAException(KSAExceptionCode.Offer.NotFound);
            var listRefarralOffers = (await _referralOffersRepository.GetAll()).ToList();
            discountPercentage = ServiceNumberprimaryPlan.PaymentType == PaymentType.Subscription ?
                listRefarralOffers.Where(a => a.PaymentType == PaymentType.Subscription && a.IsDefault == true).Select(a => a.DiscountPercentage).FirstOrDefault() :
                listRefarralOffers.Where(a => a.PaymentType == PaymentType.OneTime && a.IsDefault == true).Select(a => a.DiscountPercentage).FirstOrDefault();

            var allReferralOffers = await GetCachedClientOffers();

            if (allReferralOffers != null && allReferralOffers.Any()) // check if null and has any records 
            {
                var offer = allReferralOffers.FirstOrDefault(a => a.ClientId == clienId);
                if (offer != null)
                {
                    discountPercentage = offer.DiscountPercentage;
                }
            }

            // Only Success logs count toward filled joiner slots.
            var logs = await _referralLogRepository.Get(clientCode.referralcode, (int)ReferralCodeStatus.Success);
            var bonuses = await _BonusRepository.GetAll();

            var listBonus = bonuses.ToList();
            var response = new List<MembersDetails>();
            // The first minCount slots are marked active. For example, two Success logs and five
            // bonus rows give slots 1–2 active and slots 3–5 inactive.
            int minCount = Math.Min(logs.Count(), bonuses.Count());

            // One entry is built for each bonus row, whatever the log count, and in the order the
            // repository returns them.
            for (int i = 0; i < listBonus.Count(); i++)
            {
                var bonus = listBonus[i];
                bool isActive = i < minCount;

                response.Add(new MembersDetails
                {
                    BonusBalance = bonus.BonusAmount,
                    IsActive = isActive,
                    MemberNum = GetRecordNumber(i + 1, language)
                });
            }

            return new MembersDetailsResponse
            {
                Members = response,
                DiscountPercentage = discountPercentage
            };
        }

        /// <summary>
        /// The Arabic labels cover only positions 1 to 5 and throw above that. The English labels
        /// handle any number with a plain "th" suffix, so 11 gives "11th" and 21 gives "21th".
        /// </summary>
        private string GetRecordNumber(int number, ServiceLanguage language)
        {
            return language == ServiceLanguage.Arabic ? number switch
            {
                1 => "المنضم الأول",
                2 => "المنضم الثاني",
                3 => "المنضم الثالث",
                4 => "المنضم الرابع",
                5 => "المنضم الخامس",
                _ => throw new System.Runtime.CompilerServices.SwitchExpressionException(number)
            } : number switch
            {
                1 => "1st joiner",
                2 => "2nd joiner",
                3 => "3rd joiner",
                _ => $"{number}th joiner"
            };
        }

        /// <summary>
        /// The number is looked up and its existing code is returned unchanged. A new code is
        /// generated and saved only when none exists, and an unknown number throws NotFound. A null
        /// or empty msisdn is passed to the lookup as is.
        /// </summary>
        public async Task<string> GenerateReferralCode(string msisdn)
        {
            if (!string.IsNullOrEmpty(msisdn))
                msisdn = msisdn.RemoveCountryCode();

            var client = await _ClientMsisdnRepository.GetByBrireroNumber(msisdn);
            if (client != null)
            {
                if (string.IsNullOrEmpty(client.referralcode))
                {
                    var code = await generteReferalCodeAsync();
                    client.referralcode = code;
                    await _ClientMsisdnRepository.Update(client);
                }

                return client.referralcode;
            }

            throw new KSAException(KSAExceptionCode.ClientMSISDN.NotFound);
        }

        /// <summary>
        /// Candidates are built as the configured prefix plus eight random-cased hex characters.
        /// The loop repeats until the lookup finds no client already holding that code.
        /// </summary>
        private async Task<string> generteReferalCodeAsync()
        {
            string code = "";
            ClientMsisdn client = null;

            do
            {
                var part1 = General.ReferralCodePrefix;
                // The "N" format gives 32 hex digits without hyphens, and [..8] keeps the first
                // eight.
                var part2 = Guid.NewGuid().ToString("N")[..8];
                var mixedCasePart2 = MixCase(part2);
                code = part1 + mixedCasePart2;

                client = await _ClientMsisdnRepository.GetClientByReferralCode(code);

            } while (client != null);

            return code;
        }

        private string MixCase(string input)
        {
            // A new Random is created on each call. Only the letters a to f change with casing,
            // because digits are unaffected.
            Random random = new();
            char[] charArray = new char[input.Length];

            for (int i = 0; i < input.Length; i++)
            {
                if (random.Next(2) == 0)
                {
                    charArray[i] = char.ToLower(input[i]);
                }
                else
                {
                    charArray[i] = char.ToUpper(input[i]);
                }
            }

            return new string(charArray);
        }

        /// <summary>
        /// A log for this order and code is returned only while it is Submitted. Any other status
        /// gives null, just as a missing log does.
        /// </summary>
        public async Task<ReferralCodeLog?> GetAppliedLogForOrder(int orderId, string Code)
        {
            var log = await _referralLogRepository.GetLogByOrderAndPromo(orderId, Code);
            return log != null && log.Status == ReferralCodeStatus.Submitted ? log : null;
        }


        private async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            var cacheKey = CLIENT_PRIMARY_PLANS_KEY;
            // With free caching enabled, the entry is removed before each read, so every call
            // reloads the plans from the repository.
            if (General.CachingEnableFreeCache)
            {
                _memoryCache.Remove(cacheKey);
            }

            return await _memoryCache.GetOrCreateAsync(cacheKey, async entry =>
            {
                // The entry is dropped at the absolute limit, or earlier if it goes unread for the
                // sliding window.
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(General.cachingSlidingExpirationDays));

                return await _primaryPlanRepository.GetAll();
            });
        }
        /// <summary>
        /// Unlike the plan cache, this entry has no free-cache bypass. Changes to referral info
        /// appear only after it expires.
        /// </summary>
        private async Task<IEnumerable<ClientReferralCodeInfo>> GetCachedClientOffers()
        {
            string cacheKey = MGM_CLIENT_INFO_KEY;

            return await _memoryCache.GetOrCreateAsync(cacheKey, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(General.cachingAbsoluteExpirationRelativeToNowDays);

                entry.SetSlidingExpiration(TimeSpan.FromDays(General.cachingSlidingExpirationDays));

                return await _clientReferralCode.GetAll();
            });
        }

    }
}

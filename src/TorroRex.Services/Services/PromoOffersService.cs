/*
 * Manages discounts on supplementary offerings: the back office stores Promotion rows, and lines
 * take them up through OffersPromoLog rows that move from Redeemed to Used. A promo code goes
 * through these steps: ApplyPromoCode previews its offers, RedeemCode stores Redeemed logs,
 * ValidatePromoForChangeOffering hands back a log before an offering change, and
 * CompleteChangeOfferingForPromo marks it Used. Offers tied to one number skip the Redeemed step:
 * ValidateOfferForChangeOffering checks them, and CompleteChangeSuppOfferingForOffer stores a Used
 * log directly. Numbers go through RemoveCountryCode before every log lookup. Codes are trimmed
 * and upper-cased both when stored and when searched, so the two forms match. GetCodePromotions is
 * the shared lookup: it throws rather than return an empty list, which is why callers can take
 * First() without a check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OfferModels.Requests;
using TorroRex.Entities.API.Models.PromoOffersModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    // Discounts on supplementary offerings: promo codes a line applies and redeems, and offers made to one number.
    public class PromoOffersService : BaseService, IPromoOffersService
    {
        /// <summary>
        /// Promotion rows hold what a code or a number is offered: the offering, the discount, the
        /// validity and the date range.
        /// </summary>
        private readonly IPromotionRepository _promotionRepository;
        /// <summary>
        /// OffersPromoLog rows are per line, keyed by number. They record a code's or an offer's
        /// Redeemed or Used state and a copy of the promotion's terms.
        /// </summary>
        private readonly IOffersPromoLogRepository _promoLogRepository;
        /// <summary>
        /// Used to check that offering ids exist and to read each plan's name and price for offers
        /// and logs.
        /// </summary>
        private readonly ISecondaryPlanRepository _secondaryPlanRepository;

        public PromoOffersService(IServiceProvider services, IMemoryCache memoryCache) : base(services, memoryCache)
        {
            _promotionRepository = services.GetPromotionRepository();
            _promoLogRepository = services.GetOffersPromoLogRepository();
            _secondaryPlanRepository = services.GetSecondaryPlanRepository();
        }

        #region Back office

        /// <summary>
        /// Validates the request, then builds one Promotion for every pair of distinct offering and
        /// number. Two offerings and three numbers give six rows. A code with no numbers gives one
        /// row per offering, with a null number. Rows are collected first and stored in a single
        /// AddMany at the end, so an unknown offering met halfway through stores nothing.
        /// </summary>
        public async Task AddPromotions(InsertPromotionRequest request)
        {
            // A null request, or one with no offering ids, is rejected before any other check.
            if (request == null || request.OfferingIds == null || !request.OfferingIds.Any())
                throw new KSAException(KSAExceptionCode.General.InvalidRequest);
            // Needs a code or at least one number; both may be given, and then each row carries
            // both.
            if (string.IsNullOrEmpty(request.Code) && (request.Msisdns == null || !request.Msisdns.Any()))
                throw new KSAException(KSAExceptionCode.General.InvalidRequest);
            // The discount must lie in (0, 100]: 0 and 100.5 are refused, 100 is accepted.
            if (request.DiscountPercentage <= 0 || request.DiscountPercentage > 100)
                throw new KSAException(KSAExceptionCode.General.InvalidDiscount);
            // An end equal to the start is refused as well, so a promotion always spans some time.
            if (request.EndDate <= request.StartDate)
                throw new KSAException(KSAExceptionCode.PromoOffers.InvalidPromotion);

            var promotions = new List<Promotion>();
            // The one-element list holding null makes the Select below produce exactly one row per
            // offering for a code-only request.
            var msisdns = request.Msisdns != null && request.Msisdns.Any()
                ? request.Msisdns.Select(m => m.RemoveCountryCode()).ToList()
                : new List<string> { null };
            // Distinct drops repeated offering ids. Repeated numbers are not deduplicated, so they
            // give repeated rows.
            foreach (var offeringId in request.OfferingIds.Distinct())
            {
                var plan = await _secondaryPlanRepository.Get(offeringId);
                if (plan == null)
                    throw new KSAException(KSAExceptionCode.SupplementaryOffering.OfferingIdNonExisting);

                // " spring10 " is stored as "SPRING10", the same form GetCodePromotions searches
                // with. An empty code is stored as null.
                promotions.AddRange(msisdns.Select(msisdn => new Promotion
                {
                    Code = string.IsNullOrEmpty(request.Code) ? null : request.Code.Trim().ToUpperInvariant(),
                    Msisdn = msisdn,
                    OfferingId = offeringId,
                    SecondaryPlanId = plan.Id,
                    DiscountedOfferId = request.DiscountedOfferId,
                    DiscountPercentage = request.DiscountPercentage,
                    Validity = request.Validity,
                    StartDate = request.StartDate,
                    EndDate = request.EndDate,
                    AddedDate = DateTime.UtcNow
                }));
            }
            await _promotionRepository.AddMany(promotions);
        }

        #endregion

        #region Promo codes

        // What the code gives this line, without keeping anything.
        public async Task<PromoOffersDTO> ApplyPromoCode(RedeemPromoCodeRequest request, int clientId, ServiceLanguage language)
        {
            // GetCodePromotions throws on a blank code or when nothing is active, so the list here
            // is never empty and First() below cannot fail. The raw phone number is passed;
            // GetCodePromotions removes the country code itself.
            var promotions = await GetCodePromotions(request?.PromoCode, request?.PhoneNumber);
            var offers = new List<PromoOfferDTO>();
            foreach (var promotion in promotions)
            {
                // One offer per promotion. ToOffer returns null when the offering's plan is
                // missing, and those nulls are filtered out when the result is built.
                offers.Add(await ToOffer(promotion.Id, promotion.OfferingId, promotion.Code, promotion.DiscountPercentage, promotion.Validity, promotion.EndDate, language));
            }
            // The code shown is taken from the first promotion.
            return new PromoOffersDTO { PromoCode = promotions.First().Code, Offers = offers.Where(o => o != null).ToList() };
        }

        // Keeps the code's offers for the line until it uses them on a change of offering.
        public async Task RedeemCode(RedeemPromoCodeRequest request, int clientId)
        {
            // The number is normalized once and used for the lookup, the duplicate check and the
            // stored logs alike.
            var msisdn = request?.PhoneNumber?.RemoveCountryCode();
            // A null request never reaches the lambda's request.OfferingId: GetCodePromotions
            // throws InvalidRequest first, because the code is null. With no OfferingId, every
            // active promotion of the code is kept.
            var promotions = (await GetCodePromotions(request?.PromoCode, msisdn))
                .Where(p => string.IsNullOrEmpty(request.OfferingId) || p.OfferingId == request.OfferingId).ToList();
            // Raised when the code exists but none of its promotions is for the requested
            // offering.
            if (!promotions.Any())
                throw new KSAException(KSAExceptionCode.PromoOffers.PromoCodeNotValid);

            var logs = await _promoLogRepository.GetByMsisdn(msisdn);
            // A line redeems a code only once. Any earlier log with the same code, whether
            // Redeemed or Used and for any offering, blocks a second redemption.
            if (logs.Any(l => l.PromoCode == promotions.First().Code))
                throw new KSAException(KSAExceptionCode.PromoOffers.PromoCodeAlreadyRedeemed);

            foreach (var promotion in promotions)
            {
                // Each promotion's log is added on its own. If a later Add fails, the logs already
                // added stay stored.
                await _promoLogRepository.Add(await NewLog(promotion, clientId, msisdn));
            }
        }

        // The redeemed offers the line has not used yet, while their promotion runs.
        public async Task<PromoOffersDTO> GetOffers(int clientId, string msisdn, ServiceLanguage language)
        {
            msisdn = msisdn.RemoveCountryCode();
            var offers = new List<PromoOfferDTO>();
            // Only Redeemed logs are listed; a log marked Used no longer appears as an offer.
            foreach (var log in (await _promoLogRepository.GetByMsisdn(msisdn)).Where(l => l.Status == OfferPromoStatus.Redeemed))
            {
                var promotion = await _promotionRepository.Find(log.PromotionId);
                // Promotions that were deleted or have ended are skipped. One whose EndDate equals
                // the current instant is still shown.
                if (promotion == null || promotion.EndDate < DateTime.UtcNow)
                    continue;

                // The offering, discount and validity come from the log, which copied them at
                // redemption; only the end date is read from the promotion. A log without a
                // discount shows 0.
                var offer = await ToOffer(promotion.Id, log.SecondaryOfferingId, log.PromoCode, log.DiscountPercentage ?? 0, log.Validity, promotion.EndDate, language);
                if (offer != null)
                    offers.Add(offer);
            }
            return new PromoOffersDTO { Offers = offers };
        }

        /// <summary>
        /// Runs before an offering change bought with a code. The code must be active for the
        /// number on exactly this offering, and not already Used by the line. Returns the line's
        /// stored log for the offering, or a new Redeemed log that is not saved here (Id 0).
        /// CompleteChangeOfferingForPromo stores that new log later.
        /// </summary>
        public async Task<OffersPromoLog> ValidatePromoForChangeOffering(int clientId, string msisdn, string promoCode, string offeringId)
        {
            msisdn = msisdn.RemoveCountryCode();
            var promotions = (await GetCodePromotions(promoCode, msisdn)).Where(p => p.OfferingId == offeringId).ToList();
            if (!promotions.Any())
                throw new KSAException(KSAExceptionCode.PromoOffers.PromoCodeNotValid);
            var logs = (await _promoLogRepository.GetByMsisdn(msisdn)).Where(l => l.PromoCode == promotions.First().Code).ToList();
            // Any Used log of the code blocks the change, even one for a different offering.
            if (logs.Any(l => l.Status == OfferPromoStatus.Used))
                throw new KSAException(KSAExceptionCode.PromoOffers.PromoCodeAlreadyUsed);

            return logs.FirstOrDefault(l => l.SecondaryOfferingId == offeringId) ?? await NewLog(promotions.First(), clientId, msisdn);
        }

        // The change went through: the line's log of the code is marked used for the offering taken.
        public async Task CompleteChangeOfferingForPromo(ChangeOfferingRequest request, OffersPromoLog log)
        {
            // A null log means the change was made without a promo, so there is nothing to record.
            if (log == null)
                return;

            var msisdn = request.PhoneNumber.RemoveCountryCode();
            // A stored Redeemed log of the same code for the new offering is preferred over the
            // log passed in.
            var redeemed = (await _promoLogRepository.GetByMsisdn(msisdn))
                .FirstOrDefault(l => l.PromoCode == log.PromoCode && l.Status == OfferPromoStatus.Redeemed && l.SecondaryOfferingId == request.NewOfferId);
            var used = redeemed ?? log;
            // When NewOfferId is null, the log keeps the offering it already had.
            used.SecondaryOfferingId = request.NewOfferId ?? used.SecondaryOfferingId;
            used.Status = OfferPromoStatus.Used;
            used.ModifiedDate = DateTime.UtcNow;
            // Id 0 marks a log built by NewLog and never stored, such as one returned by
            // ValidatePromoForChangeOffering for a code the line had not redeemed. That log is
            // added as Used; a stored log is updated in place.
            if (used.Id == 0)
                await _promoLogRepository.Add(used);
            else
                await _promoLogRepository.Update(used);
        }

        public async Task DeleteRedeemedPromo(int clientId, string msisdn, string secondaryOfferingId)
        {
            // Passes the normalized number and the offering to the repository's DeleteUnused.
            await _promoLogRepository.DeleteUnused(msisdn.RemoveCountryCode(), secondaryOfferingId);
        }

        // The discount a redeemed, unused offer gives on the offering; 0 when there is none.
        public async Task<decimal> GetPromoDiscount(string msisdn, string secondaryOfferingId)
        {
            // When several Redeemed logs match the offering, the first one the repository returns
            // decides the discount.
            var log = (await _promoLogRepository.GetByMsisdn(msisdn.RemoveCountryCode()))
                .FirstOrDefault(l => l.Status == OfferPromoStatus.Redeemed && l.SecondaryOfferingId == secondaryOfferingId);
            if (log == null)
                return 0;

            var promotion = await _promotionRepository.Find(log.PromotionId);
            // A log for 25 percent whose promotion ends tomorrow gives 25. The same log after the
            // end date, or with its promotion deleted, gives 0.
            return promotion != null && promotion.EndDate >= DateTime.UtcNow ? log.DiscountPercentage ?? 0 : 0;
        }

        #endregion

        #region Offers for one number

        /// <summary>
        /// Checks an offer made to one number, found by GetActiveOffer for the number, the offering
        /// and the current time. It throws NotFound when there is none and IsNotEligible when this
        /// promotion already has a Used log. Otherwise it returns an unsaved Redeemed log.
        /// </summary>
        public async Task<OffersPromoLog> ValidateOfferForChangeOffering(int clientId, string msisdn, string offerId)
        {
            msisdn = msisdn.RemoveCountryCode();
            var promotion = await _promotionRepository.GetActiveOffer(msisdn, offerId, DateTime.UtcNow);
            if (promotion == null)
                throw new KSAException(KSAExceptionCode.Offer.NotFound);
            // The used check is per promotion, not per code; offers for one number may carry no
            // code at all.
            if ((await _promoLogRepository.GetByMsisdn(msisdn)).Any(l => l.PromotionId == promotion.Id && l.Status == OfferPromoStatus.Used))
                throw new KSAException(KSAExceptionCode.Offer.IsNotEligible);

            return await NewLog(promotion, clientId, msisdn);
        }

        public async Task CompleteChangeSuppOfferingForOffer(ChangeOfferingRequest supplementaryOffering, int clientId)
        {
            // The full validation runs again at completion, so an offer that ended or was used in
            // the meantime throws here.
            var log = await ValidateOfferForChangeOffering(clientId, supplementaryOffering.PhoneNumber, supplementaryOffering.NewOfferId);
            log.Status = OfferPromoStatus.Used;
            log.ModifiedDate = DateTime.UtcNow;
            // Always an Add: ValidateOfferForChangeOffering builds a fresh log every time, and it
            // goes straight to Used with no Redeemed row before it.
            await _promoLogRepository.Add(log);
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Shared lookup for the code paths. A null, empty or whitespace code gives InvalidRequest.
        /// The code is searched in its trimmed, upper-case form, with the number normalized or
        /// null. An empty result gives PromoCodeNotValid, so callers always get at least one
        /// promotion.
        /// </summary>
        private async Task<List<Promotion>> GetCodePromotions(string promoCode, string msisdn)
        {
            if (string.IsNullOrWhiteSpace(promoCode))
                throw new KSAException(KSAExceptionCode.General.InvalidRequest);

            var promotions = (await _promotionRepository.GetActive(promoCode.Trim().ToUpperInvariant(), msisdn?.RemoveCountryCode(), DateTime.UtcNow)).ToList();
            if (!promotions.Any())
                throw new KSAException(KSAExceptionCode.PromoOffers.PromoCodeNotValid);

            return promotions;
        }

        /// <summary>
        /// Builds an unsaved log in the Redeemed state that copies the promotion's terms. If the
        /// offering's plan is missing, the price is 0 and the name null. The name is always the
        /// English one.
        /// </summary>
        private async Task<OffersPromoLog> NewLog(Promotion promotion, int clientId, string msisdn)
        {
            var plan = await _secondaryPlanRepository.Get(promotion.OfferingId);
            return new OffersPromoLog
            {
                ClientId = clientId,
                ClientMsisdn = msisdn,
                PromotionId = promotion.Id,
                PromoCode = promotion.Code,
                SecondaryOfferingId = promotion.OfferingId,
                DiscountedOfferId = promotion.DiscountedOfferId,
                Price = plan?.Price ?? 0,
                Status = OfferPromoStatus.Redeemed,
                DiscountPercentage = promotion.DiscountPercentage,
                Validity = promotion.Validity,
                Name = plan?.DisplayNameEN,
                AddedDate = DateTime.UtcNow,
                ModifiedDate = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Returns null when no plan exists for the offering. Only ServiceLanguage.Arabic gives the
        /// Arabic name; every other value gives the English one. The discounted price comes from
        /// ApplyDiscount on the plan price.
        /// </summary>
        private async Task<PromoOfferDTO> ToOffer(int promotionId, string offeringId, string code, decimal discount, int? validity, DateTime endDate, ServiceLanguage language)
        {
            var plan = await _secondaryPlanRepository.Get(offeringId);
            if (plan == null)
                return null;

            return new PromoOfferDTO
            {
                PlanId = plan.Id,
                OfferingId = plan.OfferingId,
                PromoCode = code,
                Name = language == ServiceLanguage.Arabic ? plan.DisplayNameAR : plan.DisplayNameEN,
                Price = plan.Price,
                DiscountedPrice = plan.Price.ApplyDiscount(discount),
                DiscountPercentage = discount,
                Validity = validity,
                EndDate = endDate
            };
        }

        #endregion
    }
}

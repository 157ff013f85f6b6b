/*
 * Manages primary plans from two sides. Back-office create, update, delete and a refresh job
 * maintain a local plan table, and mobile endpoints list, filter and price those plans for
 * onboarding, plan changes and payment-type switches. The mobile reads work on one in-memory
 * cached copy of the whole plan table from GetCachedPrimaryPlans, and every write removes that
 * cache key to force a reload. Answers for a specific line combine the cached plans with the BSS:
 * the purchased primary offering marks the current plan, the offerings available to the line
 * narrow the list, and balance queries feed price comparisons. BuildResponse shapes each plan list
 * and adds the lowest prepaid, postpaid and data prices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.PlanModels.Base;
using TorroRex.Entities.API.Models.PlanModels.Mobile;
using TorroRex.Entities.API.Models.PlanModels.PrimaryPlans;
using TorroRex.Entities.API.Models.PrirenoJunior;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    public class PrimaryPlanService : BaseService, IPrimaryPlanService
    {
        /// <summary>
        /// One cache key for the full plan list. Write paths and the refresh job remove it so the
        /// next read reloads from the repository.
        /// </summary>
        private const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";

        private readonly IPrimaryPlanRepository _planRepository;
        private readonly IGlobalSettingsService _settingsService;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly IAccountHuaweiService _accountHuaweiService;
        private readonly IClientRepository _clientRepository;
        private readonly IClientService _clientService;

        public PrimaryPlanService(IServiceProvider services, IMemoryCache memoryCache) : base(services, memoryCache)
        {
            _planRepository = services.GetPrimaryPlanRepository();
            _settingsService = services.GetGlobalSettingsService();
            _offeringHuaweiService = services.GetOfferingHuaweiService();
            _accountHuaweiService = services.GetAccountHuaweiService();
            _clientRepository = services.GetClientRepository();
            _clientService = services.GetClientService();
        }

        #region Back office

        /// <summary>
        /// Rejects a missing OfferingId or one already used by a plan, so each offering maps to at
        /// most one row. A new plan starts Active, and OfferingName is taken from NameEN until the
        /// refresh job replaces it with the BSS name.
        /// </summary>
        public async Task<PrimaryPlanGridView> Create(CreatePrimaryPlanRequest plan)
        {
            if (plan == null || string.IsNullOrEmpty(plan.OfferingId))
                throw new KSAException(KSAExceptionCode.General.InvalidRequest);

            if ((await _planRepository.GetByOfferingId(plan.OfferingId)) != null)
                throw new KSAException(KSAExceptionCode.Plan.PlanAlreadyExists);

            var dbPlan = new PrimaryPlan
            {
                OfferingId = plan.OfferingId,
                OfferingName = plan.NameEN,
                OfferingStatus = OfferingStatus.Active,
                ExpirationDate = new DateTime(2037, 1, 1),
                AddedBy = plan.UserId,
                AddedDate = DateTime.UtcNow
            };
            Fill(dbPlan, plan);
            await _planRepository.Add(dbPlan);
            // The cache is removed after the save so the next cached read includes the new plan.
            _memoryCache.Remove(CLIENT_PRIMARY_PLANS_KEY);

            return new PrimaryPlanGridView(dbPlan);
        }

        /// <summary>
        /// Only a plan that exists and is not soft-deleted can be updated. Every field Fill copies
        /// is overwritten, so a request with a null display name clears it. Fill accepts this
        /// request because UpdatePrimaryPlanRequest is a CreatePrimaryPlanRequest.
        /// </summary>
        public async Task Update(UpdatePrimaryPlanRequest plan)
        {
            if (plan == null)
                throw new KSAException(KSAExceptionCode.General.InvalidRequest);

            var dbPlan = await _planRepository.Find(plan.Id);
            if (dbPlan == null || dbPlan.IsDeleted)
                throw new KSAException(KSAExceptionCode.Plan.PlanNotFound);

            // An empty OfferingId skips the uniqueness check. A match on this same plan is
            // allowed, so saving without changing the offering works.
            var sameOffering = string.IsNullOrEmpty(plan.OfferingId) ? null : await _planRepository.GetByOfferingId(plan.OfferingId);
            if (sameOffering != null && sameOffering.Id != dbPlan.Id)
                throw new KSAException(KSAExceptionCode.Plan.PlanAlreadyExists);

            // A null OfferingId keeps the stored one.
            dbPlan.OfferingId = plan.OfferingId ?? dbPlan.OfferingId;
            dbPlan.ModifiedBy = plan.UserId;
            dbPlan.ModifiedDate = DateTime.UtcNow;
            Fill(dbPlan, plan);
            await _planRepository.Update(dbPlan);
            _memoryCache.Remove(CLIENT_PRIMARY_PLANS_KEY);
        }

        /// <summary>
        /// Copies every editable field, including nulls and defaults. Create and Update both call
        /// it, so they set exactly the same fields.
        /// </summary>
        private static void Fill(PrimaryPlan dbPlan, CreatePrimaryPlanRequest plan)
        {
            dbPlan.NameEN = plan.NameEN;
            dbPlan.NameAR = plan.NameAR;
            dbPlan.DisplayNameEN = plan.DisplayNameEN;
            dbPlan.DisplayNameAR = plan.DisplayNameAR;
            dbPlan.PaymentType = plan.PaymentType;
            dbPlan.IsHybrid = plan.IsHybrid;
            dbPlan.IsRealHybrid = plan.IsRealHybrid;
            dbPlan.Price = plan.Price;
            dbPlan.CreditLimit = plan.CreditLimit;
            dbPlan.ValidityPeriod = plan.ValidityPeriod;
            dbPlan.ValidityPeriodTextEN = plan.ValidityPeriodTextEN;
            dbPlan.ValidityPeriodTextAR = plan.ValidityPeriodTextAR;
            dbPlan.MonthlyValidity = plan.MonthlyValidity;
            dbPlan.MainBenefitEN = plan.MainBenefitEN;
            dbPlan.MainBenefitAR = plan.MainBenefitAR;
            dbPlan.PlanDetailsEN = plan.PlanDetailsEN;
            dbPlan.PlanDetailsAR = plan.PlanDetailsAR;
            dbPlan.ImageUrlEN = plan.ImageUrlEN;
            dbPlan.ImageUrlAR = plan.ImageUrlAR;
            dbPlan.DefaultVanityLevel = plan.DefaultVanityLevel;
            dbPlan.IsActive = plan.IsActive;
            dbPlan.IsNewUserPlan = plan.IsNewUserPlan;
            dbPlan.IsResidentPlan = plan.IsResidentPlan;
            dbPlan.SendInitialBalance = plan.SendInitialBalance;
            dbPlan.IsBlue = plan.IsBlue;
            dbPlan.IsJuniorPlan = plan.IsJuniorPlan;
            dbPlan.IsDataPlan = plan.IsDataPlan;
            dbPlan.IsMultiSimPlan = plan.IsMultiSimPlan;
            dbPlan.IsGuestPlan = plan.IsGuestPlan;
            dbPlan.SecondaryPlanOfferingId = plan.SecondaryPlanOfferingId;
            dbPlan.HasUnlimitedData = plan.HasUnlimitedData;
            dbPlan.HasESim = plan.HasESim;
            dbPlan.ESimPrice = plan.ESimPrice;
            dbPlan.Sorting = plan.Sorting;
        }

        public async Task<BaseListResponse<PrimaryPlanGridView>> GetAll(PrimaryPlanParameters parameters)
        {
            var plans = await _planRepository.GetAll(parameters);
            return new BaseListResponse<PrimaryPlanGridView>(plans.Select(p => new PrimaryPlanGridView(p)));
        }

        public async Task<TotalsBase> GetPlanTotals(PrimaryPlanParameters parameters)
        {
            return await _planRepository.GetTotals<PrimaryPlanParameters, TotalsBase>(parameters, "Id");
        }

        /// <summary>
        /// Soft delete: the row is marked deleted and inactive instead of being removed, so reads
        /// that filter on those flags drop it. Deleting the same id again fails with PlanNotFound.
        /// </summary>
        public async Task Delete(int id)
        {
            var plan = await _planRepository.Find(id);
            if (plan == null || plan.IsDeleted)
                throw new KSAException(KSAExceptionCode.Plan.PlanNotFound);

            plan.IsDeleted = true;
            plan.IsActive = false;
            await _planRepository.Update(plan);
            _memoryCache.Remove(CLIENT_PRIMARY_PLANS_KEY);
        }

        /// <summary>
        /// Lists primary offerings straight from the BSS rather than from the local table.
        /// </summary>
        public async Task<BaseListResponse<OfferingDTO>> GetAllPrimaryOfferings()
        {
            var offerings = await _offeringHuaweiService.QueryAvailablePrimaryOfferings();
            return new BaseListResponse<OfferingDTO>(offerings.Select(x => new OfferingDTO(x)));
        }

        // Job: takes name, status, expiry and price of each primary plan from the BSS offerings.
        public async Task RefreshPrimaryPlans()
        {
            // The job does nothing unless the environment flag enables it.
            if (!TorroRex.Common.Environment.General.EnablePlansUpdateJob)
                return;

            var settings = await _settingsService.GetSettings();
            var offerings = await _offeringHuaweiService.QueryAvailablePrimaryOfferings();
            // A null or empty BSS answer stops the job before any update, so a failed query leaves
            // every local plan unchanged.
            if (offerings == null || !offerings.Any())
            {
                _logger.LogError("Error when updating primary plans from Huawei");
                return;
            }

            var dbPlans = await _planRepository.GetAll();
            // Only plans already in the local table are updated. BSS offerings with no local row
            // are skipped, and local plans missing from the answer keep their data.
            foreach (var offering in offerings)
            {
                var dbPlan = dbPlans.FirstOrDefault(p => p.OfferingId == offering.OfferingId);
                if (dbPlan == null)
                    continue;

                dbPlan.OfferingName = offering.OfferingName;
                dbPlan.OfferingStatus = offering.OfferingStatus;
                dbPlan.ExpirationDate = offering.ExpirationDate;
                // A OneTimeCost of zero keeps the stored price. Any other amount is converted with
                // the ConversionRate setting.
                if (offering.OneTimeCost != 0)
                    dbPlan.Price = offering.OneTimeCost.ConvertHuaweiPrice(settings[SettingsType.ConversionRate]);
                await _planRepository.Update(dbPlan);
            }
            _memoryCache.Remove(CLIENT_PRIMARY_PLANS_KEY);
        }

        #endregion

        #region Details

        /// <summary>
        /// Both GetPlanDetails overloads read the repository through FindPlan rather than the
        /// cache.
        /// </summary>
        public async Task<PrimaryPlanGridView> GetPlanDetails(int id)
        {
            return new PrimaryPlanGridView(await FindPlan(id));
        }

        public async Task<PrimaryPlanResponse> GetPlanDetails(int id, ServiceLanguage language)
        {
            return new PrimaryPlanResponse(new PrimaryPlanMobile(await FindPlan(id), language, false));
        }

        /// <summary>
        /// Searches the cached list and skips soft-deleted rows, but inactive plans are still
        /// returned.
        /// </summary>
        public async Task<PrimaryPlanGridView> GetPlanDetailsByOfferingId(string offeringId)
        {
            var plan = (await GetCachedPrimaryPlans()).FirstOrDefault(p => p.OfferingId == offeringId && !p.IsDeleted);
            if (plan == null)
                throw new KSAException(KSAExceptionCode.Plan.PlanNotFound);

            return new PrimaryPlanGridView(plan);
        }

        /// <summary>
        /// Id 0 is rejected with its own error before any lookup. A missing or soft-deleted row
        /// gives PlanNotFound.
        /// </summary>
        private async Task<PrimaryPlan> FindPlan(int id)
        {
            if (id == 0)
                throw new KSAException(KSAExceptionCode.Plan.Plan_Id_NotFound);

            var plan = await _planRepository.Find(id);
            if (plan == null || plan.IsDeleted)
                throw new KSAException(KSAExceptionCode.Plan.PlanNotFound);

            return plan;
        }

        // Plan details text with its price put in.
        public async Task<PrimaryPlanDetailsDto> GetPrimaryPlanDetails(int planId, int? clientId, ServiceLanguage language)
        {
            var plan = (await GetCachedPrimaryPlans()).FirstOrDefault(p => p.Id == planId && !p.IsDeleted);
            if (plan == null)
                throw new KSAException(KSAExceptionCode.Plan.PlanNotFound);

            // Price uses the "0.##" format, so 99.50 becomes "99.5" and 100 stays "100". It is
            // prefixed with "SAR " for English and with the Arabic label for any other language.
            var price = language == ServiceLanguage.English
                ? "SAR " + plan.Price.ToString("0.##")
                : "ريال " + plan.Price.ToString("0.##");

            // Every "{price}" placeholder in the chosen language's details text is replaced. Null
            // details text gives null PrimaryPlanDetails.
            return new PrimaryPlanDetailsDto
            {
                PrimaryPlanDetails = (language == ServiceLanguage.English ? plan.PlanDetailsEN : plan.PlanDetailsAR)?
                    .Replace("{price}", price)
            };
        }

        #endregion

        #region Mobile

        /// <summary>
        /// Onboarding considers new-user plans that are neither blue nor multi-SIM. Shown plans
        /// must match the requested payment type (any when null) and the data flag (voice when
        /// unspecified), and support eSIM when HasESim is asked. Lowest prices come from the whole
        /// onboarding set, not just the shown plans, and no plan is marked current.
        /// </summary>
        public async Task<PrimaryPlansResponse> GetOnboardingPrimaryPlans(OnBoardingPrimaryPlanRequest parameters, ServiceLanguage language)
        {
            var plans = (await GetAvailablePlans()).Where(p => p.IsNewUserPlan && !p.IsBlue && !p.IsMultiSimPlan).ToList();
            var shown = plans.Where(p => (parameters?.PaymentType == null || p.PaymentType == parameters.PaymentType)
                && p.IsDataPlan == (parameters?.IsDataPlan ?? false)
                && (parameters == null || !parameters.HasESim || p.HasESim));

            return BuildResponse(shown, plans, null, language);
        }

        public async Task<PrimaryPlansResponse> GetAvailablePrimaryPlans(string msisdn, ServiceLanguage language)
        {
            return await GetAvailablePrimaryPlans(msisdn, language, false);
        }

        // Guests see every active plan; a client sees the plans the BSS lets the line move to, besides its own.
        public async Task<PrimaryPlansResponse> GetAvailablePrimaryPlans(string msisdn, ServiceLanguage language, bool isBlue)
        {
            // Blue and non-blue plans are separate lists, and multi-SIM plans are left out.
            var plans = (await GetAvailablePlans()).Where(p => p.IsBlue == isBlue && !p.IsMultiSimPlan).ToList();
            // Without a line, every available plan is shown and none is marked current.
            if (string.IsNullOrEmpty(msisdn))
                return BuildResponse(plans, plans, null, language);

            msisdn = msisdn.RemoveCountryCode();
            // The purchased offering is read outside the try, so a failure there propagates. A
            // failure reading available offerings is only logged, and the unfiltered list is
            // returned.
            var purchased = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(msisdn);
            try
            {
                var available = (await _offeringHuaweiService.QueryAvailablePrimaryOfferings(msisdn)).Select(o => o.OfferingId).ToList();
                // The line's current plan is kept even if the BSS does not list it as available,
                // so it can still be marked current.
                plans = plans.Where(p => available.Contains(p.OfferingId) || p.OfferingId == purchased.OfferingId).ToList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error @GetAvailablePrimaryPlans while reading the offerings available to {msisdn}", msisdn);
            }

            return BuildResponse(plans, plans, purchased.OfferingId, language);
        }

        // Plans of the other payment type than the line's current plan.
        public async Task<PrimaryPlansResponse> GetOppositePaymentTypePrimaryPlans(string msisdn, ServiceLanguage language)
        {
            var current = await GetPurchasedPlan(msisdn);
            // Only Prepaid maps to Postpaid; every other payment type maps to Prepaid.
            var opposite = current.PaymentType == PaymentType.Prepaid ? PaymentType.Postpaid : PaymentType.Prepaid;
            // Data, blue and multi-SIM plans are excluded from a payment-type switch.
            var plans = (await GetAvailablePlans()).Where(p => p.PaymentType == opposite && !p.IsBlue && !p.IsMultiSimPlan && !p.IsDataPlan).ToList();

            return BuildResponse(plans, plans, null, language);
        }

        /// <summary>
        /// Matches the purchased offering against the cached plans with no deleted or active
        /// filter, and takes the effective and expiry dates from the BSS subscription. Name is
        /// Arabic for Arabic and English otherwise.
        /// </summary>
        public async Task<PrimaryPlanSubscribtionDetail> GetPrimaryPlanClientSubscribtion(string phoneNumber, ServiceLanguage language)
        {
            phoneNumber = phoneNumber.RemoveCountryCode();
            var purchased = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(phoneNumber);
            var plan = (await GetCachedPrimaryPlans()).FirstOrDefault(p => p.OfferingId == purchased.OfferingId);
            if (plan == null)
                throw new KSAException(KSAExceptionCode.Plan.PlanDoesntExist);

            return new PrimaryPlanSubscribtionDetail
            {
                PlanId = plan.Id,
                OfferingId = plan.OfferingId,
                Name = language == ServiceLanguage.Arabic ? plan.DisplayNameAR : plan.DisplayNameEN,
                Price = plan.Price,
                PaymentType = plan.PaymentType,
                EffectiveDate = purchased.EffectiveDate,
                ExpireDate = purchased.ExpireDate
            };
        }

        // The plan's price against the line's balance; the line must be the client's when a client asks.
        public async Task<ClientBalanceDetail> GetClientBalanceDetail(string phoneNumber, string offeringId, int? clientId, ServiceLanguage language)
        {
            // With a client, an empty phone number defaults to the client's own. A different
            // number must pass the client service's check for that client; the own-number
            // comparison ignores country codes.
            if (clientId.HasValue)
            {
                var client = await _clientRepository.Get(clientId.Value);
                if (client == null)
                    throw new KSAException(KSAExceptionCode.Client.ClientNotFound);
                if (string.IsNullOrEmpty(phoneNumber))
                    phoneNumber = client.PhoneNumber;
                else if (phoneNumber.RemoveCountryCode() != client.PhoneNumber?.RemoveCountryCode()
                    && !await _clientService.ValidateMsisdnWithClientId(client.Id, phoneNumber))
                    throw new KSAException(KSAExceptionCode.General.InvalidRequest);
            }
            // Without a client a phone number is required.
            if (string.IsNullOrEmpty(phoneNumber))
                throw new KSAException(KSAExceptionCode.General.InvalidRequest);

            var plan = (await GetCachedPrimaryPlans()).FirstOrDefault(p => p.OfferingId == offeringId && !p.IsDeleted);
            if (plan == null)
                throw new KSAException(KSAExceptionCode.Plan.PlanNotFound);

            var balance = await _accountHuaweiService.QueryClientBalanceDetails(phoneNumber.RemoveCountryCode());
            return new ClientBalanceDetail(plan, balance, language);
        }

        /// <summary>
        /// Rejects a target plan with the same payment type as the current one. The current plan,
        /// the target plan and the line's balance go into the detail object.
        /// </summary>
        public async Task<ChangePaymentTypeBalanceDetail> GetChangePaymentTypeOrderDetails(string phoneNumber, string offeringId, ServiceLanguage language)
        {
            var current = await GetPurchasedPlan(phoneNumber);
            var newPlan = (await GetCachedPrimaryPlans()).FirstOrDefault(p => p.OfferingId == offeringId && !p.IsDeleted);
            if (newPlan == null)
                throw new KSAException(KSAExceptionCode.Plan.PlanNotFound);
            if (newPlan.PaymentType == current.PaymentType)
                throw new KSAException(KSAExceptionCode.ChangePaymentType.CanNotBeSwitched);

            var balance = await _accountHuaweiService.QueryClientBalanceDetails(phoneNumber.RemoveCountryCode());
            return new ChangePaymentTypeBalanceDetail(current, newPlan, balance, language);
        }

        /// <summary>
        /// Shows the popup only when a cached blue plan is a junior plan that is active and not
        /// deleted. The first such plan in cache order is used.
        /// </summary>
        public async Task<JuniorPopupRspDto> Popup(ServiceLanguage language)
        {
            var junior = (await GetCachedBluePlans()).FirstOrDefault(p => p.IsJuniorPlan && p.IsActive && !p.IsDeleted);
            if (junior == null)
                return new JuniorPopupRspDto { ShowPopup = false };

            return new JuniorPopupRspDto
            {
                ShowPopup = true,
                PlanId = junior.Id,
                OfferingId = junior.OfferingId,
                Title = language == ServiceLanguage.Arabic ? junior.DisplayNameAR : junior.DisplayNameEN,
                Description = language == ServiceLanguage.Arabic ? junior.MainBenefitAR : junior.MainBenefitEN,
                Price = junior.Price
            };
        }

        #endregion

        #region Cache

        /// <summary>
        /// Returns the whole plan table, including inactive and soft-deleted rows, so each caller
        /// filters for itself. When the free-cache flag is on, the entry is removed first and every
        /// call reloads from the repository. Otherwise the entry expires after the configured
        /// absolute number of days, or earlier if unused for the sliding number of days.
        /// </summary>
        public async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            var cacheKey = CLIENT_PRIMARY_PLANS_KEY;
            if (TorroRex.Common.Environment.General.CachingEnableFreeCache)
                _memoryCache.Remove(cacheKey);
            return await _memoryCache.GetOrCreateAsync(cacheKey, async (entry) =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(TorroRex.Common.Environment.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(TorroRex.Common.Environment.General.cachingSlidingExpirationDays));
                return await _planRepository.GetAll();
            });
        }

        /// <summary>
        /// Copies the blue plans, in any state, out of the cached list into a new list.
        /// </summary>
        public async Task<IEnumerable<PrimaryPlan>> GetCachedBluePlans()
        {
            return (await GetCachedPrimaryPlans()).Where(p => p.IsBlue).ToList();
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Available means active, not deleted and not yet expired at the current UTC time. The
        /// ordering by Sorting and then price carries through to every listing built from it.
        /// </summary>
        private async Task<IEnumerable<PrimaryPlan>> GetAvailablePlans()
        {
            return (await GetCachedPrimaryPlans())
                .Where(p => p.IsActive && !p.IsDeleted && p.ExpirationDate >= DateTime.UtcNow)
                .OrderBy(p => p.Sorting).ThenBy(p => p.Price);
        }

        /// <summary>
        /// Matches the line's purchased primary offering to a cached plan, deleted or not, or
        /// throws PlanDoesntExist.
        /// </summary>
        private async Task<PrimaryPlan> GetPurchasedPlan(string msisdn)
        {
            var purchased = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(msisdn.RemoveCountryCode());
            var plan = (await GetCachedPrimaryPlans()).FirstOrDefault(p => p.OfferingId == purchased.OfferingId);
            if (plan == null)
                throw new KSAException(KSAExceptionCode.Plan.PlanDoesntExist);

            return plan;
        }

        /// <summary>
        /// Maps the shown plans to mobile items and marks the one whose OfferingId equals
        /// currentOfferingId. The three minimum prices come from all: voice prepaid, voice postpaid
        /// and data. The decimal? cast makes each minimum null when its group is empty. For
        /// example, voice prepaid 50 and 80, postpaid 120 and no data plans give 50, 120 and null.
        /// </summary>
        private static PrimaryPlansResponse BuildResponse(IEnumerable<PrimaryPlan> shown, IEnumerable<PrimaryPlan> all, string currentOfferingId, ServiceLanguage language)
        {
            var items = shown.Select(p => new PrimaryPlanMobile(p, language, p.OfferingId == currentOfferingId)).ToList();
            var voice = all.Where(p => !p.IsDataPlan).ToList();

            return MessagesBuilder.BuildPrimaryPlansResponse(items, language,
                voice.Where(p => p.PaymentType == PaymentType.Prepaid).Select(p => (decimal?)p.Price).Min(),
                voice.Where(p => p.PaymentType == PaymentType.Postpaid).Select(p => (decimal?)p.Price).Min(),
                all.Where(p => p.IsDataPlan).Select(p => (decimal?)p.Price).Min());
        }

        #endregion
    }
}

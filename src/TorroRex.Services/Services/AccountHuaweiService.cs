/*
 * Reads an account's balance and free units from the remote account gateway and reshapes them into
 * the DTOs returned to callers. QueryBalanceAndFreeUnit does the core work: it posts the balance
 * query, enriches the free units from free-unit types, global settings and plans held in
 * IMemoryCache, and for postpaid non-hybrid plans adds unbilled charges from QueryUnBilledAmount.
 * QueryPurchasedSupplementaryOfferings, GetSubscriptionsList and queryBlueGigaCoin build on that
 * result. Cache entries live under fixed keys in the shared memory cache. A configuration flag
 * makes the plan caches drop and reload on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.AccountModels;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.PlanModels.PrimaryPlans;
using TorroRex.Entities.Constants;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.AccountServices;
using TorroRex.Entities.Database.Models.XMLResponses.AccountServices;
using TorroRex.Entities.Database.Models.XMLResponses.BillingServices;
using TorroRex.Entities.Database.Models.XMLResponses.OfferingServices;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Enums.Plan;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Services.Base;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Polly;
using Microsoft.AspNetCore.Http;
using DateTime = System.DateTime;
using AccountDetailsDTO = TorroRex.Entities.API.Models.HuaweiModels.AccountDetailsDTO;
using System.Linq.Expressions;
using TorroRex.Entities.API.Models.Adjust;
using Hangfire;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// Dependencies are resolved once in the constructor; _memoryCache, _appSettings, Post and
    /// GatewayValidationAccess are not declared in this class and come through the base type or
    /// extensions.
    /// </summary>
    public class AccountHuaweiService : BaseHuaweiService, IAccountHuaweiService
    {
        #region Fields

        private readonly IGlobalSettingsService _globalSettingsService;
        private readonly IFreeUnitService _freeUnitService;
        private readonly IPrimaryPlanRepository _planRepository;
        private readonly ISecondaryPlanRepository _secondaryPlanRepository;
        private readonly IClientRepository _clientRepository;
        private readonly ILogger<AccountHuaweiService> _logger;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly IAdjustService _adjustService;
        private readonly IJuniorBlueLogRepository _juniorRepository;

        #endregion
        #region Constants

        /// <summary>
        /// Day of the month used as the next bill date: on day 28 or later the bill date moves to
        /// the 28th of the next month, otherwise it is the 28th of the current month.
        /// </summary>
        private const int BILL_CYCLE_DAY = 28;

        #endregion

        #region Cache Constants

        /// <summary>
        /// These keys are fixed strings, so every instance sharing the same IMemoryCache reads the
        /// same entries; the free-unit and settings entries are never removed here and only leave
        /// the cache when they expire.
        /// </summary>
        private const string ACCOUNT_FREE_UNIT_KEY = "Account:account-free-unit-all";
        private const string ACCOUNT_GLOBAL_SETTINGS_KEY = "Account:account-global-Settings-all";
        private const string ACCOUNT_ADDONS_KEY = "Account:account-addons-all";
        private const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";
        protected const string SECONDARYPLAN_CACHE_KEY =
       "secondaryPlanCacheKey";
        #endregion

        public AccountHuaweiService(IServiceProvider serviceProvider, IMemoryCache memoryCache, IHttpContextAccessor httpContextAccessor)
           : base(serviceProvider, memoryCache, httpContextAccessor)
        {
            _globalSettingsService = serviceProvider.GetGlobalSettingsService();
            _freeUnitService = serviceProvider.GetFreeUnitService();
            _secondaryPlanRepository = serviceProvider.GetSecondaryPlanRepository();
            _clientRepository = serviceProvider.GetClientRepository();
            _logger = serviceProvider.GetRequiredService<ILogger<AccountHuaweiService>>();
            _planRepository = serviceProvider.GetPrimaryPlanRepository();
            _offeringHuaweiService = serviceProvider.GetOfferingHuaweiService();
            _adjustService = serviceProvider.GetAdjustService();
            _juniorRepository = serviceProvider.GetJuniorBlueLogRepository();
        }

        #region Huawei

        /// <summary>
        /// Splits the account's free units into purchased add-ons and primary usage, marks family
        /// add-ons as cancelled, sends a usage-view event and returns both lists with the primary
        /// plan name in the requested language.
        /// </summary>
        public async Task<AllSubscriptions> GetSubscriptionsList(string phoneNumber, ServiceLanguage language, int? currentUserId)
        {
            phoneNumber = phoneNumber.RemoveCountryCode();
            var offerings = await QueryPurchasedSupplementaryOfferings(phoneNumber, language, currentUserId);
            // Free units whose OriginType is Addon form the supplementary list, and all others
            // count as primary usage until the blue-plan branch below may repartition them.
            var addons = offerings.FreeUnit.Where(x => x.OriginType == OriginType.Addon).ToList();
            var freeUnits = offerings.FreeUnit.Where(x => x.OriginType != OriginType.Addon).ToList();
            
            var purchasedPrimaryOffering = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(phoneNumber);
            var cachedPrimaryPlans = await GetCachedPrimaryPlans();
            // Looks up the cached primary plan whose OfferingId matches the purchased primary
            // offering; the grid view supplies the payment type, hybrid flag and names used for
            // the event and the plan name.
            var primaryPlanDb = new PrimaryPlanGridView(cachedPrimaryPlans
                .Where(p => p.OfferingId == purchasedPrimaryOffering.OfferingId).FirstOrDefault());
            // Reads the same cache key a second time to get the raw PrimaryPlan entity, and only
            // when the gateway returned a non-empty offering id.
            PrimaryPlan purchasedPrimaryPlanDb = !string.IsNullOrEmpty(purchasedPrimaryOffering.OfferingId)
                ? (await GetCachedPrimaryPlans()).Where(p => p.OfferingId == purchasedPrimaryOffering.OfferingId).FirstOrDefault() : null;
            // For blue plans that are not junior plans, the fixed benefit type ids decide what
            // counts as primary usage instead of OriginType.
            if (purchasedPrimaryPlanDb.IsBlue && !purchasedPrimaryPlanDb.IsJuniorPlan)
            {
                string? SecondaryOfferId = null;
                SecondaryOfferId = purchasedPrimaryPlanDb.SecondaryPlanOfferingId;
                var benefitsList = new List<string>
                {
                    "C_400033",
                    "C_40001",
                    "C_Data_Roaming",
                    "C_10000168",
                    "C_SMS_UL",
                    "C_60001",
                    "C_10000176",
                    "C_10000177",
                    "C_10000170",
                    "C_10000173"
                };

                // Because && binds tighter than ||, a unit qualifies when its type is in the
                // benefit list and it comes from the secondary offering, or when its OfferingId is
                // null regardless of type; per TypeId only the unit with the latest ExpireDate is
                // kept, so two units of one type expiring in the 3rd and 5th month leave the later
                // one.
                var list = freeUnits.Where(freeUnit => benefitsList.Contains(freeUnit.TypeId) && freeUnit.OfferingId == SecondaryOfferId || freeUnit.OfferingId == null)
                    .GroupBy(freeUnit => freeUnit.TypeId)
                    .Select(group => group.OrderBy(freeUnit => freeUnit.ExpireDate).Last()).ToList();

                // Scans the full list, add-ons included; because each unit is itself in
                // offerings.FreeUnit, the Any check holds exactly when its OfferingId is neither
                // SecondaryOfferId nor null, so benefit types from other offerings move to the
                // add-on side.
                var others = offerings.FreeUnit.Where(freeUnit =>
                    !benefitsList.Contains(freeUnit.TypeId) ||
                    offerings.FreeUnit.Any(filteredUnit =>
                        filteredUnit.TypeId == freeUnit.TypeId &&
                        (freeUnit.OfferingId != SecondaryOfferId && freeUnit.OfferingId != null))).ToList();

                freeUnits = list;
                // Units kept as primary usage are relabelled Secondary so later mapping treats
                // them as coming from the plan's secondary offering.
                foreach (var s in freeUnits) { s.OriginType = OriginType.Secondary; }
                addons = others;
            }
            // Each add-on is matched to a cached secondary plan by OfferingId; the cache is read
            // on every pass, so with CachingEnableFreeCache set the repository is queried once per
            // add-on.
            foreach (var addon in addons)
            {
                var cachedSecondaryPlans = await GetCachedSecondaryPlans();
                var secplandb = cachedSecondaryPlans.Where(p => p.OfferingId == addon.OfferingId).FirstOrDefault();

                if (secplandb?.PlanType == PlanType.Family)
                { //mark family addons as IsCancelled
                    addon.IsCancelled = true;
                }
            }
            // A null currentUserId is sent as 0.
            await _adjustService.SubmitEvent(new AdjustEventParameters(AdjustEvent.UsageViewPage, primaryPlanDb.PaymentType, primaryPlanDb.IsHybrid, currentUserId ?? 0, 0, false, phoneNumber.RemoveCountryCode()));
            // Both DTOs share the same AccountDetails instance taken from the supplementary query.
            return new AllSubscriptions()
            {
                PurchasedSupplementary = new AccountBalanceAndFreeUnitDTO(addons, offerings.AccountDetails),
                PrimaryUsage = new AccountBalanceAndFreeUnitDTO(freeUnits, offerings.AccountDetails),
                PrimaryPlanName = language == ServiceLanguage.English ? primaryPlanDb.NameEN : primaryPlanDb.NameAR,
            };
        }


        /// <summary>
        /// Posts the balance and free-unit query, flags hybrid accounts, adds unbilled charges for
        /// postpaid non-hybrid plans, then maps each gateway free unit to one or more DTO entries
        /// using the cached free-unit types, sorted by OrderPosition.
        /// </summary>
        public async Task<AccountBalanceAndFreeUnitDTO> QueryBalanceAndFreeUnit(string phoneNumber, ServiceLanguage language)
        {
            // Validate the request
            #region Check Gateway Validation
            if (!GatewayValidationAccess(_appSettings.GatewayPercentageAccess.AccountBalanceAndFreeUnitAccess))
            {
                // Thrown before any remote call when the access gate for this operation denies the
                // request.
                throw new KSAException(KSAExceptionCode.GatwayAccess.GatwayAccess_909003);
            }
            #endregion
            // Numbers are sent to the gateway without the country code.
            phoneNumber = phoneNumber.RemoveCountryCode();
            var response = await this.Post<QueryBalanceAndFreeUnit_Rsp, QueryBalanceAndFreeUnitRspMsg>
                ("apiaccess/AccountServices/AccountServices", HuaweiMessageBuilder.QueryAccountBalanceAndFreeUnit(phoneNumber), "2", false, false, false);
            #region Translation

            var freeUnitKey = ACCOUNT_FREE_UNIT_KEY;

            // GetOrCreateAsync runs the factory only on a cache miss; the entry expires after the
            // configured number of days or after the sliding period without reads, whichever comes
            // first, and CachingEnableFreeCache does not clear it.
            var freeUnitsView = await _memoryCache.GetOrCreateAsync(freeUnitKey, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_appSettings.General.cachingSlidingExpirationDays));

                return await _freeUnitService.GetAll();
            });

            var settingsKey = ACCOUNT_GLOBAL_SETTINGS_KEY;
            var globalSettings = await _memoryCache.GetOrCreateAsync(settingsKey, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_appSettings.General.cachingSlidingExpirationDays));

                return await _globalSettingsService.GetSettings();
            });

            #endregion
            #region Services from the cache
            // These offering ids are removed from the secondary offering ids that are passed to
            // each free-unit DTO.
            List<string> addon = new List<string> { "710482579", "1510409368", "1523009031" };
            var secondaryplans = await GetCachedSecondaryPlans();
            // Except works as a set difference, so duplicate offering ids also collapse; the query
            // is deferred and is evaluated again each time a DTO constructor enumerates it.
            var cachedSecondaryPlans = secondaryplans?.ToList()?.Select(x => x.OfferingId).Except(addon);
            var cachedPrimaryPlans = await GetCachedPrimaryPlans();
            #endregion

            #region Exceptions

            var IsHybrid = false;
            // Any credit-limit type on the account marks it as hybrid, which keeps it out of the
            // postpaid unbilled-charge branch below.
            if (response?.Account?.AcctCreditAmt?.CreditLimitType != null)
            {
                _logger.LogInformation("Hybrid Account");
                IsHybrid = true;
            }

            #endregion
            var balanceAndFreeUnitDTO = new AccountBalanceAndFreeUnitDTO(response, globalSettings, IsHybrid);
            var purchasedOffering = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(phoneNumber);
            // Matches the purchased primary offering to a cached plan; the grid view wraps it to
            // expose payment type, hybrid flag, names and the secondary offering id.
            var primaryPlanDb = cachedPrimaryPlans.Where(p => p.OfferingId == purchasedOffering.OfferingId).FirstOrDefault();
            var primaryplan = new PrimaryPlanGridView(primaryPlanDb);
            if (primaryplan.PaymentType == PaymentType.Postpaid && !primaryplan.IsHybrid)
            {
                var primaryPlanName = language == ServiceLanguage.English ? primaryplan.NameEN : primaryplan.NameAR;
                // The date is built in UTC and formatted as yyyyMMdd followed by six zeros; the
                // year is also taken from AddMonths(1), so when day 28 or later falls in December
                // the bill date rolls into January of the next year.
                var nextBillDate = DateTime.UtcNow.Day >= BILL_CYCLE_DAY
                               ? new DateTime(DateTime.UtcNow.AddMonths(1).Year, DateTime.UtcNow.AddMonths(1).Month, BILL_CYCLE_DAY, 0, 0, 0).ToString("yyyyMMdd000000")
                                 : new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, BILL_CYCLE_DAY, 0, 0, 0).ToString("yyyyMMdd000000");
                // Passing the plan's secondary offering id keeps that offering's recurring charge
                // out of the unbilled sum.
                var unbilledAmount = await QueryUnBilledAmount(new UnbilledAmountRequest()
                {
                    PhoneNumber = phoneNumber
                }, primaryplan.SecondaryPlanOfferingId);


                balanceAndFreeUnitDTO.AccountDetails.UnBilledCharges = new UnBilledCharge(response, primaryPlanName, primaryplan.Id, nextBillDate, globalSettings, primaryPlanDb, unbilledAmount);
                await _globalSettingsService.GetSettings();
                // Used balance is the credit limit minus the remaining credit, with null counted
                // as 0: a limit of 500 with 320 remaining gives 180.
                balanceAndFreeUnitDTO.AccountDetails.UnBilledCharges.UsedBalance = (balanceAndFreeUnitDTO.AccountDetails?.UnBilledCharges.CreditLimit ?? 0) - balanceAndFreeUnitDTO.AccountDetails.TotalRemainCreditAmount.GetValueOrDefault();
            }
            #region Translate Free Unit

            // The DTO's free-unit list is replaced only when the gateway returned free units;
            // otherwise the list set by the DTO constructor stays and is only sorted.
            if (response.FreeUnits != null && response.FreeUnits.Any())
            {
                // Map response FreeUnits to the DTO list
                balanceAndFreeUnitDTO.FreeUnit = new List<AccountFreeUnitDTO>();
                foreach (var freeUnit in response.FreeUnits)
                {
                    // Free-unit types come from the cached list; a TypeId with no matching type is
                    // logged as a warning and left out of the result.
                    var type = freeUnitsView?.Items?.FirstOrDefault(x => x.TypeId == freeUnit.TypeId);
                    if (type == null)
                    {
                        // this means we don't support this type so we will not return it
                        _logger.LogWarning($"{KSAExceptionCode.FreeUnit.FreeUnit_370001.GetDescription()} {freeUnit.TypeId}: {freeUnit.TypeName} missed in database.");
                        continue;
                    }


                    if (freeUnit.Detail?.Length > 0) //// details exist
                    {
                        // A gigacoin free unit whose details all come from one offering becomes a
                        // single entry built from its first detail with the final flag set;
                        // otherwise each detail gives its own entry, so three details from one
                        // offering give one entry and three from mixed offerings give three.
                        if (freeUnit.TypeId == _appSettings.General.GigaCoinTypeId && IsSameOffering(freeUnit))
                        {
                            balanceAndFreeUnitDTO.FreeUnit.Add(new AccountFreeUnitDTO(freeUnit, freeUnit.Detail.FirstOrDefault(), language, type, primaryplan, cachedSecondaryPlans, true));
                        }
                        else
                        {
                            foreach (var fu in freeUnit.Detail)
                            {
                                balanceAndFreeUnitDTO.FreeUnit.Add(new AccountFreeUnitDTO(freeUnit, fu, language, type, primaryplan, cachedSecondaryPlans));
                            }
                        }

                    }
                    else // there is no details directly parse it
                    {
                        // Without details the free unit is mapped directly from its own fields.
                        balanceAndFreeUnitDTO.FreeUnit.Add(new AccountFreeUnitDTO(freeUnit, language, primaryplan, type));
                    }
                }
            }
            // OrderBy is stable, so entries with equal OrderPosition keep the order in which they
            // were added.
            balanceAndFreeUnitDTO.FreeUnit = balanceAndFreeUnitDTO.FreeUnit.OrderBy(unit => unit.OrderPosition).ToList();

            return balanceAndFreeUnitDTO;

            #endregion
        }

        /// <summary>
        /// Returns true only when there is at least one detail, the first detail has a non-empty
        /// offering id, and every detail carries that same id; a null detail or any differing id
        /// returns false.
        /// </summary>
        private static bool IsSameOffering(QueryBalanceAndFreeUnitRspMsgFreeUnit freeUnit)
        {
            if (freeUnit.Detail == null || !freeUnit.Detail.Any())
            {
                return false;
            }

            var firstOfferingId = freeUnit.Detail.FirstOrDefault()?.Origin?.OfferingId?.OfferingId;
            if (string.IsNullOrEmpty(firstOfferingId))
            {
                return false;
            }

            foreach (var detail in freeUnit.Detail)
            {
                if (detail?.Origin?.OfferingId?.OfferingId != firstOfferingId)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Get free unit by OfferingId
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <param name="offeringId"></param>
        /// <returns></returns>
        public async Task<QueryBalanceAndFreeUnitRspMsgFreeUnitDetail> GetFreeUnitByPhoneNUmberAndOfferingId(string phoneNumber, string offeringId)
        {
            phoneNumber = phoneNumber.RemoveCountryCode();
            var response = await this.Post<QueryBalanceAndFreeUnit_Rsp, QueryBalanceAndFreeUnitRspMsg>
                ("apiaccess/AccountServices/AccountServices", HuaweiMessageBuilder.QueryAccountBalanceAndFreeUnit(phoneNumber), "2", false, false, false);
            // Takes the first free unit with any detail from the offering, then the first detail
            // in it from that offering; returns null when no detail matches.
            return response?.FreeUnits?.FirstOrDefault(x => x.Detail.Any(d => d.Origin?.OfferingId?.OfferingId == offeringId))?.Detail?.FirstOrDefault(s => s.Origin?.OfferingId?.OfferingId == offeringId);
        }/// <summary>
         /// Get free unit by OfferingId for blue
         /// </summary>
         /// <param name="phoneNumber"></param>
         /// <param name="offeringId"></param>
         /// <returns></returns>
        public async Task<QueryBalanceAndFreeUnitRspMsgFreeUnitDetail> GetFreeUnitByPhoneNumberAndOfferingId(string phoneNumber, string offeringId, string suppOfferingId)
        {
            phoneNumber = phoneNumber.RemoveCountryCode();
            var response = await this.Post<QueryBalanceAndFreeUnit_Rsp, QueryBalanceAndFreeUnitRspMsg>
                ("apiaccess/AccountServices/AccountServices", HuaweiMessageBuilder.QueryAccountBalanceAndFreeUnit(phoneNumber), "2", false, false, false);
            // Matches details from either the offering or the supplementary offering; the first
            // qualifying free unit wins, and within it the first detail matching either id is
            // returned, whichever id it carries.
            return response?.FreeUnits?.FirstOrDefault(x => x.Detail.Any(d => 
            d.Origin?.OfferingId?.OfferingId == offeringId || d.Origin?.OfferingId?.OfferingId == suppOfferingId))?.Detail?.FirstOrDefault(s => s.Origin?.OfferingId?.OfferingId == offeringId || s.Origin?.OfferingId?.OfferingId == suppOfferingId);
        }
        /// <summary>
        /// Query unbilled amount
        /// </summary>
        public async Task<decimal> QueryUnBilledAmount(UnbilledAmountRequest request, string SuppOfferingId)
        {
            #region Response

            // The caller's request object is changed in place, so it keeps the number without the
            // country code after the call.
            request.PhoneNumber = request.PhoneNumber.RemoveCountryCode();
            var responseMessage = await this.Post<QueryUnbilledAmount_Rsp, QueryUnbilledAmountRspMsg>
                ("apiaccess/BillingServices/BillingServices", HuaweiMessageBuilder.QueryUnbilledAmountMessage(request), "2", false, false, false);

            // Sums tax, usage, one-time, bill-medium and minimum-consumption charges and subtracts
            // discounts, with any absent part counting as 0; with tax 15, usage 100, discount 10
            // and a recurring charge of 50, the result is 155 when that charge comes from another
            // offering and 105 when it comes from SuppOfferingId.
            decimal unbilledAmount = 0;
            if (responseMessage != null && responseMessage.UnbilledAmount != null)
            {
                foreach (var unbilled in responseMessage?.UnbilledAmount)
                {
                    unbilledAmount += unbilled.UnbilledInfo?.Tax?.TaxAmt ?? 0;
                    unbilledAmount += unbilled.UnbilledInfo?.UsageCharge?.ChargeAmt ?? 0;
                    unbilledAmount += unbilled.UnbilledInfo?.OneTimeCharge?.ChargeAmt ?? 0;
                    unbilledAmount += unbilled.UnbilledInfo?.BillMediumCharge?.ChargeInfo?.Amount ?? 0;
                    unbilledAmount += unbilled.UnbilledInfo?.MininumConsumption?.Amount ?? 0;
                    unbilledAmount -= unbilled.UnbilledInfo?.Discount?.Amount ?? 0;
                    var recurringOffering = unbilled.UnbilledInfo?.RecurringCharge?.OfferingId?.SuppOfferingId;
                    // Recurring charges with no offering id, or with the excluded supplementary
                    // offering id, are left out of the sum.
                    if (!string.IsNullOrWhiteSpace(recurringOffering) && recurringOffering != SuppOfferingId)
                    {
                        unbilledAmount += unbilled.UnbilledInfo?.RecurringCharge?.ChargeAmt ?? 0;
                    }
                }
            }

            return unbilledAmount;

            #endregion
        }

        /// <summary>
        /// Query client balance details based on Huawei service
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <returns></returns>
        public async Task<AccountDetailsDTO> QueryClientBalanceDetails(string phoneNumber)
        {
            phoneNumber = phoneNumber.RemoveCountryCode();
            var response = await this.Post<QueryBalanceAndFreeUnit_Rsp, QueryBalanceAndFreeUnitRspMsg>
                ("apiaccess/AccountServices/AccountServices", HuaweiMessageBuilder.QueryAccountBalanceAndFreeUnit(phoneNumber), "2", false, false, false);

            // Settings are read straight from the service here rather than through the settings
            // cache used by QueryBalanceAndFreeUnit.
            var globalSettings = await _globalSettingsService.GetSettings();

            #region Exceptions
            // Same hybrid rule as in QueryBalanceAndFreeUnit: any credit-limit type marks the
            // account as hybrid.
            var IsHybrid = false;
            if (response?.Account?.AcctCreditAmt?.CreditLimitType != null)
            {
                _logger.LogInformation("Hybrid Account");
                IsHybrid = true;
            }
            #endregion
            var AccountDetails = new AccountDetailsDTO(response, globalSettings, IsHybrid, true);
            return AccountDetails;
        }

        /// <summary>
        /// Does the same unbilled-charge work as the postpaid branch of QueryBalanceAndFreeUnit,
        /// but uses the plan passed in and does not set UsedBalance; prepaid or hybrid plans leave
        /// UnBilledCharges as the DTO constructor set it.
        /// </summary>
        private async Task SetUnBilledCharges(AccountDetailsDTO AccountDetails, QueryBalanceAndFreeUnitRspMsg response, PrimaryPlan purchasedPrimaryPlanDb, Dictionary<SettingsType, string> globalSettings, string phoneNumber, ServiceLanguage language)
        {
            var primaryPlanDb = new PrimaryPlanGridView(purchasedPrimaryPlanDb);
            if (primaryPlanDb.PaymentType == PaymentType.Postpaid && !primaryPlanDb.IsHybrid) // check for postpaid
            {
                var primaryPlanName = language == ServiceLanguage.English ? primaryPlanDb.NameEN : primaryPlanDb.NameAR;
                var nextBillDate = DateTime.UtcNow.Day >= BILL_CYCLE_DAY ? new DateTime(DateTime.UtcNow.AddMonths(1).Year, DateTime.UtcNow.AddMonths(1).Month, BILL_CYCLE_DAY, 0, 0, 0).ToString("yyyyMMdd000000")
                               : new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, BILL_CYCLE_DAY, 0, 0, 0).ToString("yyyyMMdd000000");
                var unbilledAmount = await QueryUnBilledAmount(new UnbilledAmountRequest()
                {
                    PhoneNumber = phoneNumber
                }, primaryPlanDb.SecondaryPlanOfferingId);


                AccountDetails.UnBilledCharges = new UnBilledCharge(response, primaryPlanName, primaryPlanDb.Id, nextBillDate, globalSettings, purchasedPrimaryPlanDb, unbilledAmount);
            }
        }

        /// <summary>
        /// Same balance query and hybrid check as QueryClientBalanceDetails, followed by unbilled
        /// charges for the caller-supplied plan without looking up the purchased offering.
        /// </summary>
        public async Task<AccountDetailsDTO> GetClientBalanceDetails(string phoneNumber, PrimaryPlan purchasedPlanDb, ServiceLanguage language)
        {
            phoneNumber = phoneNumber.RemoveCountryCode();
            var response = await this.Post<QueryBalanceAndFreeUnit_Rsp, QueryBalanceAndFreeUnitRspMsg>
                ("apiaccess/AccountServices/AccountServices", HuaweiMessageBuilder.QueryAccountBalanceAndFreeUnit(phoneNumber), "2", false, false, false);

            var globalSettings = await _globalSettingsService.GetSettings();

            #region Exceptions
            var IsHybrid = false;
            if (response?.Account?.AcctCreditAmt?.CreditLimitType != null)
            {
                _logger.LogInformation("Hybrid Account");
                IsHybrid = true;
            }
            #endregion
            var AccountDetails = new AccountDetailsDTO(response, globalSettings, IsHybrid, true);


            // Must run after AccountDetails is built, because it writes UnBilledCharges onto that
            // object.
            await SetUnBilledCharges(AccountDetails, response, purchasedPlanDb, globalSettings, phoneNumber, language);
            return AccountDetails;
        }

        /// <summary>
        /// Returns the balance result with each free unit's IsCancelled set when its offering id
        /// and purchase sequence pair is not among the purchased supplementary offerings; if there
        /// are no free units, the second request is not sent.
        /// </summary>
        public async Task<AccountBalanceAndFreeUnitDTO> QueryPurchasedSupplementaryOfferings(string phoneNumber, ServiceLanguage language, int? currentUserId)
        {
            var balanceAndFreeUnit = await QueryBalanceAndFreeUnit(phoneNumber, language);
            if (balanceAndFreeUnit.FreeUnit != null && balanceAndFreeUnit.FreeUnit.Any())
            {
                var response = await this.Post<QueryPurchasedSupplementaryOffering_Rsp, QueryPurchasedSupplementaryOfferingRspMsg>
                        ("apiaccess/OfferingServices/OfferingServices", HuaweiMessageBuilder.PurchasedSupplementaryOfferingMessage(phoneNumber), "2", false, false, false);

                #region Exceptions
                // Both projections are anonymous types with the same property names and types, so
                // they share one type, and Except compares them by value on both OfferingId and
                // PurchaseSeq.
                var offerings = response?.SupplementaryOffering?.Select(x => new { OfferingId = x.OfferingId?.OfferingId, x.OfferingId?.PurchaseSeq });
                var freeUnitOffers = balanceAndFreeUnit.FreeUnit.Select(x => new { OfferingId = x.OfferingId, x.PurchaseSeq });
                // When the response has no supplementary offering list, every free unit counts as
                // a mismatch and is marked cancelled.
                var mismatch = offerings switch
                {
                    not null => freeUnitOffers.Except(offerings).ToList(),
                    _ => freeUnitOffers,
                };

                #endregion


                #region Free Unit Filter
                foreach (var freeUnit in balanceAndFreeUnit.FreeUnit)
                {
                    freeUnit.IsCancelled = mismatch.Any(x => x.OfferingId == freeUnit.OfferingId && x.PurchaseSeq == freeUnit.PurchaseSeq);
                }
                #endregion

            }
            return balanceAndFreeUnit;
        }

        /// <summary>
        /// Builds a new DTO holding only the free units whose offering id and purchase sequence
        /// match a purchased supplementary offering, with one copy per matching offering entry;
        /// with no free units, the DTO comes back without account details.
        /// </summary>
        public async Task<AccountBalanceAndFreeUnitDTO> PurchasedSupplementaryOfferings(AccountBalanceAndFreeUnitDTO balanceAndFreeUnit, string phoneNumber, ServiceLanguage language, int? currentUserId)
        {
            var purchased = new AccountBalanceAndFreeUnitDTO();
            if (balanceAndFreeUnit.FreeUnit != null && balanceAndFreeUnit.FreeUnit.Any())
            {
                var response = await this.Post<QueryPurchasedSupplementaryOffering_Rsp, QueryPurchasedSupplementaryOfferingRspMsg>
                        ("apiaccess/OfferingServices/OfferingServices", HuaweiMessageBuilder.PurchasedSupplementaryOfferingMessage(phoneNumber), "2", false, false, false);

                #region Exceptions
                var offerings = response?.SupplementaryOffering?.Select(x => new { OfferingId = x.OfferingId?.OfferingId, x.OfferingId?.PurchaseSeq });

                #endregion

                if (offerings != null && offerings.Any())
                {
                    #region Free Unit Filter
                    foreach (var freeUnit in balanceAndFreeUnit.FreeUnit)
                    {
                        foreach (var offering in offerings)
                        {
                            if (offering?.OfferingId == freeUnit?.OfferingId && offering?.PurchaseSeq == freeUnit?.PurchaseSeq)
                            {
                                purchased.FreeUnit.Add(freeUnit);
                            }
                        }
                    }
                    #endregion
                }

                #region Account Information Add (So we don't need more requests)
                // The account details are copied by reference, so both DTOs share one object.
                purchased.AccountDetails = balanceAndFreeUnit.AccountDetails;
                #endregion
                return purchased;
            }

            return purchased;
        }

        #endregion

        #region Current
        /// <summary>
        /// Validates the number, then wraps the raw account information response in a DTO.
        /// </summary>
        public async Task<AccountInformationDTO> QueryAccountInformation(string serviceNumber)
        {
            #region Input Validation
            if (string.IsNullOrEmpty(serviceNumber))
            {
                throw new KSAException(KSAExceptionCode.Client.NullParameterException_20007);
            }
            #endregion


            return new AccountInformationDTO(await QueryAccountInformationBase(serviceNumber));
        }

        public async Task<QueryAcctInfoRspMsg> QueryAccountInformationBase(string serviceNumber)
        {
            #region Input Validation
            // Null or empty numbers fail before any remote call; unlike the balance queries, the
            // number is sent as given, without removing the country code.
            if (string.IsNullOrEmpty(serviceNumber))
            {
                throw new KSAException(KSAExceptionCode.Client.NullParameterException_20007);
            }
            #endregion

            var response = await this.Post<QueryAcctInfo_Rsp, QueryAcctInfoRspMsg>
                       ("apiaccess/AccountServices/AccountServices", HuaweiMessageBuilder.QueryAccountInfo(serviceNumber), "2", false, false, false);

            return response;
        }

        #endregion

        /// <summary>
        /// Loads all primary plans through the memory cache; when CachingEnableFreeCache is set,
        /// the entry is removed first, so every call queries the repository again.
        /// </summary>
        private async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            var primaryPlansKey = CLIENT_PRIMARY_PLANS_KEY;
            // This will clear the cache and refetch.
            if (_appSettings.General.CachingEnableFreeCache)
            {
                _memoryCache.Remove(primaryPlansKey);
            }
            var primaryPlans = await _memoryCache.GetOrCreateAsync(
                primaryPlansKey, async (entry) =>
                {
                    entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                    entry.SetSlidingExpiration(TimeSpan.FromDays(_appSettings.General.cachingSlidingExpirationDays));

                    return await _planRepository.GetAll();
                });
            return primaryPlans;
        }
        /// <summary>
        /// Same pattern as GetCachedPrimaryPlans for secondary plans, under the protected secondary
        /// plan key.
        /// </summary>
        private async Task<IEnumerable<SecondaryPlan>> GetCachedSecondaryPlans()
        {
            var secondaryPlansKey = SECONDARYPLAN_CACHE_KEY;

            // This will clear the cache and refetch.
            if (_appSettings.General.CachingEnableFreeCache)
            {
                _memoryCache.Remove(secondaryPlansKey);
            }
            var cachedSecondaryPlans = await _memoryCache.GetOrCreateAsync(
                secondaryPlansKey, async (entry) =>
                {
                    entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                    entry.SetSlidingExpiration(TimeSpan.FromDays(_appSettings.General.cachingSlidingExpirationDays));

                    return await _secondaryPlanRepository.GetAll();
                });

            return cachedSecondaryPlans;
        }


        #region GigaCoin
        /// <summary>
        /// Returns a gigacoin balance: for junior plans it reads the parent's uncancelled C_60001
        /// unit, otherwise it reads the uncancelled C_10000176 unit and falls back to C_60001 when
        /// that is below 1, so a balance of 0.5 or a missing unit triggers the fallback; amounts
        /// default to 0 when nothing matches.
        /// </summary>
        public async Task<decimal> queryBlueGigaCoin(QueryBalanceRequest request, ServiceLanguage language)
        {
            #region Input Validation


            if (string.IsNullOrEmpty(request.PhoneNumber))
            {
                throw new KSAException(KSAExceptionCode.Client.NullParameterException_20007);
            }
            #endregion
            decimal GCBalance = 0;
            AccountBalanceAndFreeUnitDTO balanceandFreeUnit;
            var purchasedOffer = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(request.PhoneNumber.RemoveCountryCode());
            var cachedPrimaryPlans = await GetCachedPrimaryPlans();
            PrimaryPlan purchasedPlanDb = cachedPrimaryPlans.Where(p => p.OfferingId == purchasedOffer?.OfferingId).FirstOrDefault();
            if (purchasedPlanDb != null && purchasedPlanDb.IsJuniorPlan)
            {
                // The junior record is looked up with the number as given, while the offering
                // query above used it without the country code.
                var junior = await _juniorRepository.GetByJuniorMsisdn(request.PhoneNumber);
                if (junior == null)
                {
                    throw new KSAException(KSAExceptionCode.PrireNo.Junior_960003);
                }
                balanceandFreeUnit = await QueryBalanceAndFreeUnit(junior.ParentMsisdn, language);
                GCBalance = balanceandFreeUnit.FreeUnit.Where(a => a.TypeId == "C_60001" && !a.IsCancelled)
                    .Select(a => a.UnusedAmount).FirstOrDefault();
                return GCBalance;
            }

            balanceandFreeUnit = await QueryBalanceAndFreeUnit(request.PhoneNumber, language);
            if (balanceandFreeUnit.FreeUnit != null && balanceandFreeUnit.FreeUnit.Any())
            {
                GCBalance = balanceandFreeUnit.FreeUnit.Where(a => a.TypeId == "C_10000176" && !a.IsCancelled)
                    .Select(a => a.UnusedAmount).FirstOrDefault();
            }

            // Below 1 includes the default 0 when the account has no matching unit.
            if (GCBalance < 1)
            {
                GCBalance = balanceandFreeUnit.FreeUnit.Where(a => a.TypeId == "C_60001" && !a.IsCancelled).Select(a => a.UnusedAmount).FirstOrDefault();
            }

            return GCBalance;
        }
        #endregion
    }
}

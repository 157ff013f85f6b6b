/*
 * Manages the shared-benefit amounts stored per offering, and checks, lists and carries out the
 * sharing of a line's plan benefits with other numbers. The admin methods write through the
 * shared-benefits repository and then evict the cached benefit list. The client methods first
 * check the disabled-services switch and resolve the caller's line and live primary offering. They
 * then refresh the current plan period through GetCurrentPlan and compare that period's sharing
 * history with the amounts configured for the offering. Plan, benefit and configuration lists are
 * read through IMemoryCache entries that a config flag can force to reload on each call.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.BenefitsSharing;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace TorroRex.Services.Services
{
    public class SharedBenefitsService : BaseService, ISharedBenefitsService
    {
        #region Private Vars     
        /// <summary>
        /// Source of the per-offering benefit amounts. Its full list is also cached by
        /// GetCachedSharedBenefits under the shared-benefits key.
        /// </summary>
        private readonly ISharedBenefitsRepository _sharedBenefitsRepository;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        private readonly ICustomerHuaweiService _customerHuaweiService;
        private readonly IAuthService _authService;
        /// <summary>
        /// Holds past shares. It is queried by offering, client and plan period to count the target
        /// lines and entries already shared.
        /// </summary>
        private readonly ISharedBenefitsHistoryRepository _sharedHistoryRepository;
        private readonly IAccountsReceivablesHuaweiService _accountsReceivablesHuaweiService;
        private readonly ISharedBenefitsConfigurationRepository _sharedBenefitsConfigurationRepository;
        private readonly IAccountHuaweiService _accountHuaweiService;
        private readonly IClientPlanService _clientPlanService;
        /// <summary>
        /// Stores the current plan period per phone number and offering. GetCurrentPlan reads it
        /// first, before any refresh through the client plan service.
        /// </summary>
        private readonly ICurrentClientPlanRepository _currentClientPlanRepository;

        #endregion
        #region Private Consts
        /// <summary>
        /// Holds the same string as SHARED_BENEFITS_KEY, so the removals in Update, Create and
        /// Delete evict the very entry that GetCachedSharedBenefits fills.
        /// </summary>
        protected const string Shared_Benefits_KEY = "SharedBenefits:all";
        private const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";
        private const string BENEFITS_CONFIGURATION_KEY = "SharedBenefits:configuration";
        private const string SHARED_BENEFITS_KEY = "SharedBenefits:all";
        #endregion
        /// <summary>
        /// Each dependency is resolved from the service provider through ServiceExtensions. The
        /// base class receives the provider and the memory cache used by the cached lookups below.
        /// </summary>
        public SharedBenefitsService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _sharedBenefitsRepository = ServiceExtensions.GetSharedBenefitsRepository(serviceProvider);
            _offeringHuaweiService = ServiceExtensions.GetOfferingHuaweiService(serviceProvider);
            _primaryPlanRepository = ServiceExtensions.GetPrimaryPlanRepository(serviceProvider);
            _clientMsisdnRepository = ServiceExtensions.GetClientMsisdnRepository(serviceProvider);
            _customerHuaweiService = ServiceExtensions.GetCustomerHuaweiService(serviceProvider);
            _authService = ServiceExtensions.GetAuthService(serviceProvider);
            _sharedHistoryRepository = ServiceExtensions.GetSharedBenefitsHistoryRepository(serviceProvider);
            _accountsReceivablesHuaweiService = ServiceExtensions.GetAccountsReceivablesHuaweiService(serviceProvider);
            _sharedBenefitsConfigurationRepository = ServiceExtensions.GetSharedBenefitsConfigurationRepository(serviceProvider);
            _accountHuaweiService = ServiceExtensions.GetAccountHuaweiService(serviceProvider);
            _clientPlanService = ServiceExtensions.GetClientPlanService(serviceProvider);
            _currentClientPlanRepository = ServiceExtensions.GetCurrentClientPlanRepository(serviceProvider);
        }

        public async Task<SharedBenefitResponse> GetById(int id)
        {
            // Wraps the record fetched by id in a SharedBenefitResponse.
            return new SharedBenefitResponse(await _sharedBenefitsRepository.GetById(id));
        }

        public async Task<BaseListResponse<SharedBenefitResponse>> GetAll(SharedBenefitsParameters parameters)
        {
            // Filtering and paging are done by the repository with the given parameters. Each
            // record is then mapped one-to-one into a response inside the list response.
            return new BaseListResponse<SharedBenefitResponse>((await _sharedBenefitsRepository.GetAll(parameters)).Select(x =>
            {
                return new SharedBenefitResponse(x);
            }));

        }

        /// <summary>
        /// Copies each editable field from the request onto the stored entity, stamps the
        /// modification time and user, saves, and then evicts the cached benefit list so client
        /// validation sees the new amounts. A null request and an unknown id fail before the try
        /// block with their own codes. Any failure inside the try is rethrown as
        /// ValueAdded_UpdateFailed carrying the inner message.
        /// </summary>
        public async Task Update(UpdateSharedBenefitRequest updatebenefit, int currentUser)
        {
            if (updatebenefit == null)
            {
                throw new KSAException(KSAExceptionCode.General_SystemError);
            }

            var benefit = await _sharedBenefitsRepository.Find(updatebenefit.Id);

            if (benefit == null)
            {
                throw new KSAException(KSAExceptionCode.SharedBenefitInvalid);
            }

            try
            {
                benefit.ModifiedDate = DateTime.Now;
                benefit.ModifiedBy = currentUser;
                benefit.LocalMinutes = updatebenefit.LocalMinutes;
                // IsDeleted is taken from the request as well, so an update can also mark or
                // unmark the record as deleted.
                benefit.IsDeleted = updatebenefit.IsDeleted;
                benefit.Data = updatebenefit.Data;
                benefit.SMS = updatebenefit.SMS;
                benefit.SocialMedia = updatebenefit.SocialMedia;
                benefit.OfferingId = updatebenefit.OfferingId;
                benefit.PlanName = updatebenefit.PlanName;

                await _sharedBenefitsRepository.Update(benefit);

                // A failure while evicting the cache is swallowed so a successful save is not
                // reported as failed. In that case the old list stays until its expiry or a forced
                // reload.
                try
                {
                    _memoryCache.Remove(Shared_Benefits_KEY);
                }
                catch (Exception) { }
            }
            catch (Exception ex)
            {
                throw new KSAException(KSAExceptionCode.ValueAdded_UpdateFailed, ex.Message);
            }
        }

        /// <summary>
        /// Builds a new entity with AddedBy and AddedDate taken from the caller and the clock, adds
        /// it, evicts the cached list and returns the stored result. Errors inside the try become
        /// SharedBenefit_CreationFailed with the inner message.
        /// </summary>
        public async Task<SharedBenefitResponse> Create(SharedBenefitRequest sharedBenefitRequest, int currentUser)
        {
            if (sharedBenefitRequest == null)
            {
                throw new KSAException(KSAExceptionCode.General_SystemError);
            }

            try
            {
                var benefit = new SharedBenefits()
                {
                    AddedBy = currentUser,
                    AddedDate = DateTime.Now,
                    IsDeleted = sharedBenefitRequest.IsDeleted,
                    LocalMinutes = sharedBenefitRequest.LocalMinutes,
                    Data = sharedBenefitRequest.Data,
                    SMS = sharedBenefitRequest.SMS,
                    OfferingId = sharedBenefitRequest.OfferingId,
                    PlanName = sharedBenefitRequest.PlanName,
                    SocialMedia = sharedBenefitRequest.SocialMedia
                };

                var result = await _sharedBenefitsRepository.Add(benefit);

                try
                {
                    _memoryCache.Remove(Shared_Benefits_KEY);
                }
                catch (Exception) { }
                return new SharedBenefitResponse(result);
            }
            catch (Exception ex)
            {
                throw new KSAException(KSAExceptionCode.SharedBenefit_CreationFailed, ex.Message);
            }
        }

        public async Task Delete(int Id)
        {
            // The lookup comes first so that an unknown id gives SharedBenefit_DoesNotExist rather
            // than a delete failure. Errors during the delete itself become
            // SharedBenefit_DeleteFailed.
            var benefit = await _sharedBenefitsRepository.Find(Id);

            if (benefit == null)
            {
                throw new KSAException(KSAExceptionCode.SharedBenefit_DoesNotExist);
            }

            try
            {
                await _sharedBenefitsRepository.Delete(benefit);

                try
                {
                    _memoryCache.Remove(Shared_Benefits_KEY);
                }
                catch (Exception) { }
            }
            catch (Exception ex)
            {
                throw new KSAException(KSAExceptionCode.SharedBenefit_DeleteFailed, ex.Message);
            }

        }

        public async Task<TotalsBase> GetSharedBenefitsTotals(SharedBenefitsParameters parameters)
        {
            // Counts and page totals are computed by the repository, keyed on the Id column name.
            return await _sharedBenefitsRepository.GetTotals<SharedBenefitsParameters, TotalsBase>(parameters, nameof(SharedBenefits.Id));
        }

        /// <summary>
        /// Decides whether the caller may share with phoneNumber. It returns Share for a first
        /// share to that number, or Update when the number already has some history entries in the
        /// period. The checks run in this order: service switch, caller line, caller plan and
        /// benefit amounts, target number format, target line and plan, caller's plan period, and
        /// then the history limits in ValidateShare. The first check that fails throws its
        /// KSAException.
        /// </summary>
        public async Task<SharedBenefitValidationDTO> ValidateSharing(string phoneNumber, int clientId)
        {

            // Checked first, so a disabled feature fails before any database or remote call.
            if (_appSettings.DisabledServices.IsSharedBenefitsDisabled)
                throw new KSAException(KSAExceptionCode.SharedBenefitsDisabled);

            ClientMsisdn currentUser = await _clientMsisdnRepository.Get(clientId);

            if (currentUser == null)
                throw new KSAException(KSAExceptionCode.MSISDN_MissingInDB);

            CustomerInformationDTO customerInfo;
            ClientMsisdn transfereeLine;

            // The caller's primary offering is queried live. Its id selects both the local plan
            // row and the shared-benefit amounts.
            var purchasedPlan = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(currentUser.PhoneNumber);
            var primaryPlan = await _primaryPlanRepository.Get(purchasedPlan.OfferingId);

            if (primaryPlan == null)
                throw new KSAException(KSAExceptionCode.INT_NoPlanDetails);

            // Read from the cache. If several records carry the same offering id, only the first
            // one is used.
            var sharedBenefits = (await GetCachedSharedBenefits()).Where(b => b.OfferingId == purchasedPlan.OfferingId).FirstOrDefault();

            if (sharedBenefits == null)
                throw new KSAException(KSAExceptionCode.SharedBenefit_NotfoundForOffering);

            if (!string.IsNullOrWhiteSpace(phoneNumber))
            {
                // The number is normalised with RemoveCountryCode before it is compared with the
                // caller's stored number and used in lookups.
                phoneNumber = phoneNumber.RemoveCountryCode();
            }
            else
                throw new KSAException(KSAExceptionCode.SharedBenefit_IncorrectNumber);

            if (string.Equals(phoneNumber, currentUser.PhoneNumber))
            {
                throw new KSAException(KSAExceptionCode.SharedBenefit_CanNotTransferForSamePhoneNumber);
            }

            // After normalisation, a number whose first character is '8' is refused with the
            // legacy-number code.
            if (phoneNumber[0] == '8')
                throw new KSAException(KSAExceptionCode.SharedBenefit_CanNotTransferForLegacyNumber);

            // A target missing from the local line table is queried through the customer service
            // and registered as a new client when its status equals 2. A known line must be
            // Active, otherwise the number is rejected as incorrect.
            transfereeLine = await _clientMsisdnRepository.GetByBrireroNumber(phoneNumber);

            if (transfereeLine == null)
            {
                customerInfo = await _customerHuaweiService.QueryCustomerInformation(phoneNumber);
                if (customerInfo != null && customerInfo.Status == 2)
                {
                    await _authService.AddNewClient(phoneNumber, customerInfo);
                }
            }
            else if (transfereeLine.SubscriberStatus != SubscriberStatus.Active)
            {
                throw new KSAException(KSAExceptionCode.SharedBenefit_IncorrectNumber);
            }

            // The target's own primary offering is matched against the cached plan list. A match
            // flagged IsGuestPlan blocks sharing, while an offering that is not in the list passes
            // this check.
            var clientPlan = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(phoneNumber);
            var primaryList = await GetCachedPrimaryPlans();
            var plan = primaryList.Where(p => p.OfferingId == clientPlan.OfferingId).FirstOrDefault();

            if (plan != null && plan.IsGuestPlan)
            {
                throw new KSAException(KSAExceptionCode.SharedBenefit_CanNotTransferForGuestPlan);
            }

            // The caller's current plan period bounds the history search, and an expired period
            // stops the check before any history is read.
            var plans = await GetCurrentPlan(currentUser.PhoneNumber, purchasedPlan.OfferingId, primaryPlan.SecondaryPlanOfferingId, primaryPlan.SuppofferId);

            if (plans.ExpiryDate < DateTime.Now)
            {

                throw new KSAException(KSAExceptionCode.SharedBenefit_NoExpiredPlan);
            }

            // History is limited to this caller, this offering and the current period's
            // effective-to-expiry window, so shares from earlier periods do not count.
            var sharedList = await _sharedHistoryRepository.GetBenefitHistory(purchasedPlan.OfferingId, clientId, plans.EffectiveDate, plans.ExpiryDate);

            var shareStatus = ValidateShare(sharedList, phoneNumber, sharedBenefits);

            return shareStatus;
        }
        /// <summary>
        /// Returns the stored current plan for the number and offering while it has not expired. A
        /// missing or expired record is replaced by the client plan service using the secondary and
        /// supplementary offering ids. Callers still check ExpiryDate on the result.
        /// </summary>
        private async Task<CurrentClientPlan> GetCurrentPlan(string phoneNumber, string offeringId, string secondaryOfferingId, string suppOfferingId)
        {
            var clientPlan = await _currentClientPlanRepository.GetCurrentClientPlan(phoneNumber, offeringId);

            if (clientPlan != null)
            {
                if (clientPlan.ExpiryDate < DateTime.Now)
                {
                    clientPlan = await _clientPlanService.UpdateCurrentClientPlan(phoneNumber, secondaryOfferingId, suppOfferingId);
                }
            }
            else
            {
                clientPlan = await _clientPlanService.UpdateCurrentClientPlan(phoneNumber, secondaryOfferingId, suppOfferingId);
            }
            return clientPlan;
        }
        /// <summary>
        /// Applies two history limits. With MaxUsersForShare 5 and history lines A, B, C, D, E,
        /// target F throws SharedBenefit_Max5Lines, while target C passes that check. C's entry
        /// count is then compared with the offering's sharable type count. With Data and SMS
        /// configured (2 types), 2 entries for C throw AlreadyShared and 1 entry gives Update.
        /// </summary>
        private SharedBenefitValidationDTO ValidateShare(IEnumerable<SharedBenefitsHistory> sharedList, string phoneNumber, SharedBenefits sharedBenefits)
        {
            SharedBenefitValidationDTO ret = new SharedBenefitValidationDTO()
            {
                Status = ActionStatus.Share
            };

            // An empty history means nothing was shared in this period, so Share is returned with
            // no limit checks.
            if (sharedList.Any())
            {
                List<string> finalList = sharedList.Select(p => p.PhoneNumber).Distinct().ToList();

                // A number already in the history is exempt from the line cap, so the cap applies
                // only to new numbers.
                if (finalList.Count >= _appSettings.Huawei.MaxUsersForShare && !finalList.Contains(phoneNumber))
                {
                    throw new KSAException(KSAExceptionCode.SharedBenefit_Max5Lines);
                }

                var list = sharedList.Where(s => s.PhoneNumber == phoneNumber).ToList();

                if (list.Any())
                {
                    if (list.Count >= GetBenefitTypes(sharedBenefits).Count)
                    {
                        throw new KSAException(KSAExceptionCode.SharedBenefit_AlreadyShared);
                    }
                    ret.Status = ActionStatus.Update;
                }
            }
            return ret;
        }

        /// <summary>
        /// Lists the benefit types whose configured amount is above zero, in the order Data,
        /// LocalMinutes, SocialMedia, SMS. The list length serves as the per-line entry limit in
        /// ValidateShare and GetCurrentShare.
        /// </summary>
        private static List<SharedBenefitsType> GetBenefitTypes(SharedBenefits sharedBenefits)
        {
            var ret = new List<SharedBenefitsType>();
            if (sharedBenefits.Data > 0)
                ret.Add(SharedBenefitsType.Data);

            if (sharedBenefits.LocalMinutes > 0)
                ret.Add(SharedBenefitsType.LocalMinutes);

            if (sharedBenefits.SocialMedia > 0)
                ret.Add(SharedBenefitsType.SocialMedia);

            if (sharedBenefits.SMS > 0)
            {
                ret.Add(SharedBenefitsType.SMS);
            }

            return ret;
        }

        /// <summary>
        /// Lists each number the caller shared with in the current plan period, with its nickname,
        /// history entries and whether more can be shared. Unlike ValidateSharing, an expired
        /// period or an offering without benefit amounts yields an empty list instead of an error.
        /// </summary>
        public async Task<List<CurrentShareDTO>> GetCurrentShare(int clientId)
        {
            if (_appSettings.DisabledServices.IsSharedBenefitsDisabled)
                throw new KSAException(KSAExceptionCode.SharedBenefitsDisabled);

            ClientMsisdn currentUser = await _clientMsisdnRepository.Get(clientId);
            if (currentUser == null)
                throw new KSAException(KSAExceptionCode.MSISDN_MissingInDB);

            var purchasedPlan = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(currentUser.PhoneNumber);
            var primaryPlan = await _primaryPlanRepository.Get(purchasedPlan.OfferingId);

            if (primaryPlan == null)
                throw new KSAException(KSAExceptionCode.INT_NoPlanDetails);

            List<CurrentShareDTO> currentSharedList = new();
            var plan = await GetCurrentPlan(currentUser.PhoneNumber, purchasedPlan.OfferingId, primaryPlan.SecondaryPlanOfferingId, primaryPlan.SuppofferId);
            if (plan.ExpiryDate < DateTime.Now)
            {
                return currentSharedList;
            }
            var sharedBenefits = (await GetCachedSharedBenefits()).Where(b => b.OfferingId == purchasedPlan.OfferingId).FirstOrDefault();

            if (sharedBenefits == null)
                return currentSharedList;


            var sharedList = await _sharedHistoryRepository.GetBenefitHistory(purchasedPlan.OfferingId, clientId, plan.EffectiveDate, plan.ExpiryDate);

            var lines = new List<string>();

            if (sharedList.Any())
                lines = sharedList.Select(p => p.PhoneNumber).Distinct().ToList();

            if (lines.Any())
            {
                // The numbers are distinct, so each one gets a single entry. Its nickname comes
                // from the first history row for that number.
                foreach (var number in lines)
                {
                    var usage = sharedList.Where(s => s.PhoneNumber == number);
                    CurrentShareDTO lineInfo = new()
                    {
                        PhoneNumber = number,
                        NickName = usage.FirstOrDefault().NickName,
                        Benefits = GetBenefits(usage),
                    };
                    // CanEdit stays true while the line has fewer history entries than the
                    // offering's sharable types, which mirrors the AlreadyShared check in
                    // ValidateShare.
                    lineInfo.CanEdit = lineInfo.Benefits.Count < GetBenefitTypes(sharedBenefits).Count;
                    currentSharedList.Add(lineInfo);
                }
            }
            return currentSharedList;
        }
        /// <summary>
        /// Returns the offering's sharable types minus the types already shared with phoneNumber,
        /// and all types when the history is null. For example, types Data, LocalMinutes and SMS
        /// with a Data entry for the number give LocalMinutes and SMS.
        /// </summary>
        private static List<SharedBenefitsType> GetAvailableForSharing(IEnumerable<SharedBenefitsHistory> sharedList, string phoneNumber, SharedBenefits sharedBenefits)
        {
            var benefitTypes = GetBenefitTypes(sharedBenefits);
            if (sharedList != null)
            {
                var share = sharedList.Where(s => s.PhoneNumber == phoneNumber).ToList();

                if (share != null)
                {
                    var usage = share.Select(s => s.Type).Distinct().ToList();
                    return benefitTypes.Except(usage).ToList();
                }
            }
            else
                return benefitTypes;

            return benefitTypes.ToList();
        }

        /// <summary>
        /// Maps each history row to its type as an int and its shared count. There is one detail
        /// per row, and rows of the same type are not merged.
        /// </summary>
        private static List<BenefitDetails> GetBenefits(IEnumerable<SharedBenefitsHistory> sharedHistory)
        {
            List<BenefitDetails> benefits = new();
            foreach (var history in sharedHistory)
            {
                benefits.Add(new BenefitDetails
                {
                    BenefitType = (int)history.Type,
                    SharedCount = history.SharedCount
                });
            }

            return benefits;
        }

        /// <summary>
        /// Returns all primary plans through the memory cache. When CachingEnableFreeCache is set,
        /// the entry is removed first, so each call reloads from the repository.
        /// </summary>
        private async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            var key = CLIENT_PRIMARY_PLANS_KEY;
            if (_appSettings.General.CachingEnableFreeCache)
            {
                _memoryCache.Remove(key);
            }
            // GetOrCreateAsync runs the factory only when the key is absent. Both expiry settings
            // are passed to TimeSpan.FromHours, so their values count as hours.
            return await _memoryCache.GetOrCreateAsync(key, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromHours(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromHours(_appSettings.General.cachingSlidingExpirationDays));
                return await _primaryPlanRepository.GetAll();
            });
        }

        /// <summary>
        /// Pages the caller's sharing history view. The page counters come from a separate totals
        /// query, and each view row is localised through the DTO constructor with the requested
        /// language.
        /// </summary>
        public async Task<ShareBenefitsHistoryDTO> GetSharedBenefitsHistory(SharedBenefitsHistoryParameters parameters, int clientId, ServiceLanguage language)
        {
            if (_appSettings.DisabledServices.IsSharedBenefitsDisabled)
                throw new KSAException(KSAExceptionCode.SharedBenefitsDisabled);

            // Overwrites NickName, ClientId and Sort on the incoming parameters before logging and
            // querying, so the query is restricted to clientId whatever the request held.
            SetParameters(parameters, clientId);
            _logger.LogTrace("Get Shared Benefits History {req}", JsonConvert.SerializeObject(parameters));

            var sharedBenefitsHistoryView = await _sharedHistoryRepository.GetsharedBenefitsview(parameters);
            var totals = await _sharedHistoryRepository.GetBenefitsHistoryTotals(parameters);

            var listResponse = new List<BenefitsHistoryDto>();

            var history = new ShareBenefitsHistoryDTO()
            {
                CurrentPage = parameters.Page,
                PerPage = parameters.PerPage,
                TotalPages = totals.PageCount,
                Count = totals.Count
            };
            foreach (var view in sharedBenefitsHistoryView)
            {
                listResponse.Add(new BenefitsHistoryDto(view, language));
            }

            history.BenefitsHistoryDto = listResponse;

            return history;
        }
        private static void SetParameters(SharedBenefitsHistoryParameters parameters, int clientId)
        {
            // The search text doubles as the nickname filter, and sorting is fixed to AddedDate.
            parameters.NickName = parameters.Search;
            parameters.ClientId = clientId;
            parameters.Sort = "AddedDate";
        }

        /// <summary>
        /// Gets the benefits shared with a phone number on a given date.
        /// </summary>
        /// <param name="benefit"></param>
        /// <param name="clientId"></param>
        /// <param name="language"></param>
        /// <returns>List of shared benefits by date with phone number.</returns>
        /// <exception cref="KSAException"></exception>
        public async Task<List<BenefitDetails>> GetBenefitHistoryDetails(BenefitsHistoryRequest benefit, int clientId, ServiceLanguage language)
        {
            if (_appSettings.DisabledServices.IsSharedBenefitsDisabled)
                throw new KSAException(KSAExceptionCode.SharedBenefitsDisabled);

            if (_appSettings.DisabledServices.IsSharedBenefitsDisabled)
                throw new KSAException(KSAExceptionCode.SharedBenefitsDisabled);

            // Arabic-language requests pass the date through ChangeDate first. A date that still
            // fails DateTime.TryParse, which uses the current culture, is rejected with the
            // ArabicDigits code.
            if (language == ServiceLanguage.Arabic)
                benefit.Date = benefit.Date.ChangeDate();

            if (!DateTime.TryParse(benefit.Date, out DateTime date))
                throw new KSAException(KSAExceptionCode.SharedBenefit_ArabicDigits);

            if (!string.IsNullOrWhiteSpace(benefit.PhoneNumber))
            {
                benefit.PhoneNumber = benefit.PhoneNumber.RemoveCountryCode();
            }
            else
                throw new KSAException(KSAExceptionCode.SharedBenefit_IncorrectNumber);

            // The parsed date is widened to 00:00:00 through 23:59:59 of the same day. For
            // example, a value at 14:30 on the 5th searches the whole of the 5th, and the end
            // bound stops at whole seconds.
            DateTime startTime = new(date.Year, date.Month, date.Day, 0, 0, 0);
            DateTime endTime = new(date.Year, date.Month, date.Day, 23, 59, 59);

            var sharedBenefits = await _sharedHistoryRepository.GetHistoryDetails(clientId, benefit.PhoneNumber, startTime, endTime);

            List<BenefitDetails> list = new();

            // Each matching row becomes one detail holding the type as an int and its shared
            // count, without merging rows of the same type.
            foreach (var history in sharedBenefits)
            {
                list.Add(new BenefitDetails()
                {
                    BenefitType = (int)history.Type,
                    SharedCount = history.SharedCount
                });
            }

            return list;
        }

        /// <summary>
        /// Builds the share form for a target number: the plan's display name in the requested
        /// language plus, for each type still open for that number, the configured amount and what
        /// remains. The plan row is taken from the cached primary plan list using the caller's live
        /// offering id.
        /// </summary>
        public async Task<BenefitDetailsResponse> GetDetails(ActionStatus action, string phoneNumber, int clientId, ServiceLanguage language)
        {
            if (_appSettings.DisabledServices.IsSharedBenefitsDisabled)
                throw new KSAException(KSAExceptionCode.SharedBenefitsDisabled);

            ClientMsisdn currentUser = await _clientMsisdnRepository.Get(clientId);

            if (currentUser == null)
                throw new KSAException(KSAExceptionCode.MSISDN_MissingInDB);

            var purchasedPlan = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(currentUser.PhoneNumber);
            var primaryList = await GetCachedPrimaryPlans();
            var plan = primaryList.Where(p => p.OfferingId == purchasedPlan.OfferingId).FirstOrDefault();

            if (!string.IsNullOrWhiteSpace(phoneNumber))
            {
                phoneNumber = phoneNumber.RemoveCountryCode();
            }
            else
                throw new KSAException(KSAExceptionCode.SharedBenefit_IncorrectNumber);

            // The refreshed current plan period is passed on, and GetBenefitDetails limits the
            // history to its effective and expiry dates.
            var plans = await GetCurrentPlan(currentUser.PhoneNumber, purchasedPlan.OfferingId, plan.SecondaryPlanOfferingId, plan.SuppofferId);

            var details = new BenefitDetailsResponse();

            // Arabic selects DisplayNameAR, and any other language falls back to DisplayNameEN.
            details.PlanName = language == ServiceLanguage.Arabic ? plan.DisplayNameAR : plan.DisplayNameEN;
            details.Details = await GetBenefitDetails(purchasedPlan.OfferingId, plans, clientId, phoneNumber);

            return details;
        }

        /// <summary>
        /// For each type still open for phoneNumber, sums SharedCount over every history row of
        /// that type in the period, across all target lines. For example, Data configured at 10
        /// with Data rows of 3 and 4 gives Current 10, MaxShare 3 and IsEnable true. Once the sum
        /// reaches 10, MaxShare is zero or less and IsEnable is false.
        /// </summary>
        private async Task<List<BenefitDetailsDTO>> GetBenefitDetails(string offeringId, CurrentClientPlan currentClientPlan, int clientId, string phoneNumber)
        {

            var sharedList = await _sharedHistoryRepository.GetBenefitHistory(offeringId, clientId, currentClientPlan.EffectiveDate, currentClientPlan.ExpiryDate);

            var sharedBenefits = (await GetCachedSharedBenefits()).Where(b => b.OfferingId == offeringId).FirstOrDefault();
            if (sharedBenefits == null)
                throw new KSAException(KSAExceptionCode.SharedBenefit_NotfoundForOffering);

            List<BenefitDetailsDTO> details = new();

            foreach (var benefitType in GetAvailableForSharing(sharedList, phoneNumber, sharedBenefits))
            {
                double count = 0;

                if (sharedList != null)
                {
                    // The sum is not filtered by phone number, so shares of this type to other
                    // lines reduce what remains for this target too.
                    count = sharedList.Where(b => b.Type == benefitType).Sum(b => b.SharedCount);
                }

                var currentBenefitTypeAmount = GetSharedBenefitValue(sharedBenefits, benefitType);

                BenefitDetailsDTO benefitDetails = new()
                {
                    BenefitType = (int)benefitType,
                    Current = currentBenefitTypeAmount,
                    MaxShare = currentBenefitTypeAmount - count,
                    IsEnable = (currentBenefitTypeAmount > count),

                };

                details.Add(benefitDetails);
            }
            return details;
        }
        /// <summary>
        /// Maps a benefit type to its configured amount. A type not listed in the switch throws
        /// General_SystemError instead of returning zero.
        /// </summary>
        private static double GetSharedBenefitValue(SharedBenefits sharedBenefits, SharedBenefitsType benefitType)
        {
            return benefitType switch
            {
                SharedBenefitsType.LocalMinutes => sharedBenefits.LocalMinutes,
                SharedBenefitsType.SMS => sharedBenefits.SMS,
                SharedBenefitsType.Data => sharedBenefits.Data,
                SharedBenefitsType.SocialMedia => sharedBenefits.SocialMedia,
                _ => throw new KSAException(KSAExceptionCode.General_SystemError),
            };
        }

        /// <summary>
        /// Repeats the caller, plan, period and benefit-amount checks, and also requires a
        /// configuration row for the offering. It then passes the request, the caller line, the
        /// configuration and the offering id to the accounts-receivables service, which performs
        /// the transfer. The history limits of ValidateShare are not run in this method.
        /// </summary>
        public async Task ShareBenefits(ShareRequest shareRequest, int clientId, ServiceLanguage language)
        {
            if (_appSettings.DisabledServices.IsSharedBenefitsDisabled)
                throw new KSAException(KSAExceptionCode.SharedBenefitsDisabled);

            ClientMsisdn transferor = await _clientMsisdnRepository.Get(clientId);
            if (transferor == null)
                throw new KSAException(KSAExceptionCode.MSISDN_MissingInDB);

            var purchasedPlan = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(transferor.PhoneNumber);
            var primaryPlan = await _primaryPlanRepository.Get(purchasedPlan.OfferingId);

            if (primaryPlan == null)
                throw new KSAException(KSAExceptionCode.INT_NoPlanDetails);

            var plans = await GetCurrentPlan(transferor.PhoneNumber, purchasedPlan.OfferingId, primaryPlan.SecondaryPlanOfferingId, primaryPlan.SuppofferId);

            if (plans.ExpiryDate < DateTime.Now)
            {

                throw new KSAException(KSAExceptionCode.SharedBenefit_NoExpiredPlan);
            }

            var sharedBenefits = (await GetCachedSharedBenefits()).Where(b => b.OfferingId == purchasedPlan.OfferingId).FirstOrDefault();

            if (sharedBenefits == null)
                throw new KSAException(KSAExceptionCode.SharedBenefit_NotfoundForOffering);

            // A missing configuration reuses the NotfoundForOffering code, so it gives the same
            // error as missing benefit amounts.
            var configuration = (await GetCachedBenefitsConfiguration()).Where(c => c.OfferingId == purchasedPlan.OfferingId).FirstOrDefault();
            if (configuration == null)
                throw new KSAException(KSAExceptionCode.SharedBenefit_NotfoundForOffering);

            await _accountsReceivablesHuaweiService.TransferBenefit(shareRequest, transferor, configuration, purchasedPlan.OfferingId, language);
        }

        /// <summary>
        /// Follows the same cache pattern as the plan list, loading all benefit configurations
        /// under their own key.
        /// </summary>
        private async Task<IEnumerable<SharedBenefitsConfiguration>> GetCachedBenefitsConfiguration()
        {
            var key = BENEFITS_CONFIGURATION_KEY;
            if (_appSettings.General.CachingEnableFreeCache)
            {
                _memoryCache.Remove(key);
            }
            return await _memoryCache.GetOrCreateAsync(key, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromHours(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromHours(_appSettings.General.cachingSlidingExpirationDays));
                return await _sharedBenefitsConfigurationRepository.GetAll();
            });
        }
        /// <summary>
        /// Follows the same cache pattern for all shared-benefit records. Update, Create and Delete
        /// evict this entry through Shared_Benefits_KEY, which holds the same string.
        /// </summary>
        private async Task<IEnumerable<SharedBenefits>> GetCachedSharedBenefits()
        {
            var key = SHARED_BENEFITS_KEY;
            if (_appSettings.General.CachingEnableFreeCache)
            {
                _memoryCache.Remove(key);
            }
            return await _memoryCache.GetOrCreateAsync(key, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromHours(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromHours(_appSettings.General.cachingSlidingExpirationDays));
                return await _sharedBenefitsRepository.GetAll();
            });
        }
    }
}

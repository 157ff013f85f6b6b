/*
 * Manages promo codes in two forms: batches of generated codes, each usable once across all users,
 * and pools, where one shared code carries a usage cap. Admin methods create and toggle batches,
 * pools and their per-plan discount rows. GenerateCodes builds unique random codes in memory, and
 * SaveGeneratedCodes then stores them in chunks. ApplyCode checks pools first, then batch codes,
 * and branches on usage context. Acquisition prices a primary plan and appends to an append-only
 * acquisition log; Offers lists discounted secondary plans and tracks an offers log updated in
 * place. Later calls move these logs through redeem, pay, activate, use or cancel, and pool usage
 * counts rise and fall with them.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.PromoCode;
using TorroRex.Entities.API.Models.OrderSummaryModels;
using TorroRex.Entities.Database;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.Enums;
using Microsoft.Extensions.Logging;
using System.Security.Cryptography;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// The class keeps no mutable state of its own. Every method reads and writes through the
    /// repositories and services captured in the constructor, so separate calls, such as ApplyCode
    /// followed by RedeemPromo, share information only through the stored batches, pools and log
    /// rows.
    /// </summary>
    public class PromoCodeService : BaseHuaweiService, IPromoCodeService
    {
        /// <summary>
        /// Batch headers: prefix, usage context, expiry, default discount, payment type, active
        /// flag and the running TotalCodesCount that SaveGeneratedCodes increases.
        /// </summary>
        private readonly IPromoCodeBatchRepository _batchRepository;
        /// <summary>
        /// Per-offering rows under a batch. Each gives the plan type, an optional discount override
        /// (0 means use the batch default) and the offer ids used by the Offers flow.
        /// </summary>
        private readonly IPromoCodeBatchPlanRepository _batchPlanRepository;
        /// <summary>
        /// Individual generated codes, each tied to a batch by BatchId. Used both for lookups in
        /// ApplyCode and ValidateCode and for the uniqueness checks in GenerateCodes and
        /// CreatePool.
        /// </summary>
        private readonly IPromoCodeRepository _promoCodeRepository;
        /// <summary>
        /// Acquisition history is never edited here. Every state change adds a new row, and the
        /// latest row returned by GetLastLog or GetPromoLogByOrderAndPromo decides which transition
        /// is allowed next.
        /// </summary>
        private readonly IAcquisitionPromoCodeLogRepository _acquisitionLogRepository;
        /// <summary>
        /// Offers history differs from the acquisition log: a single row per client, number and
        /// code has its Status and ModifiedDate rewritten as the code moves between Added,
        /// Redeemed, Used and Cancelled.
        /// </summary>
        private readonly IOffersPromoLogRepository _offersPromoLogRepository;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly ISecondaryPlanRepository _secondaryPlanRepository;
        private readonly ISecondaryPlanService _secondaryPlanService;
        private readonly IPrimaryPlanService _primaryPlanService;
        private readonly IUtilityHuaweiService _utilityHuaweiService;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        /// <summary>
        /// Pools hold one shared code plus MaxUsageCount and CurrentUsageCount. The count is
        /// changed only through IncrementUsageCount and DecrementUsageCount, never by assigning the
        /// property here.
        /// </summary>
        private readonly IPromoCodePoolRepository _poolRepository;
        /// <summary>
        /// Pool plan rows do two jobs. IsPlanAllowed treats them as the allow-list for a pool, and
        /// GetDiscountForPlan and GetByPoolId read their per-plan discount and offer ids.
        /// </summary>
        private readonly IPromoCodePoolPlanRepository _poolPlanRepository;
        private readonly Services.Contracts.ISmsService _smsService;
        private readonly IClientRepository _clientRepository;

        /// <summary>
        /// Chunk size for BatchInsertCodes. A 10,000-code save is split into four AddMany calls of
        /// 3000, 3000, 3000 and 1000 codes.
        /// </summary>
        private const int BatchSize = 3000;

        /// <summary>
        /// Every dependency is pulled from the service provider through extension getters, not
        /// injected one by one; memory cache and HTTP context only go to the base class.
        /// </summary>
        public PromoCodeService(
            IServiceProvider serviceProvider,
            IMemoryCache memoryCache,
            IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, memoryCache, httpContextAccessor)
        {
            _batchRepository = serviceProvider.GetPromoCodeBatchRepository();
            _batchPlanRepository = serviceProvider.GetPromoCodeBatchPlanRepository();
            _promoCodeRepository = serviceProvider.GetPromoCodeRepository();
            _acquisitionLogRepository = serviceProvider.GetAcquisitionPromoCodeLogRepository();
            _offersPromoLogRepository = serviceProvider.GetOffersPromoLogRepository();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _secondaryPlanRepository = serviceProvider.GetSecondaryPlanRepository();
            _secondaryPlanService = serviceProvider.GetSecondaryPlanService();
            _primaryPlanService = serviceProvider.GetPrimaryPlanService();
            _utilityHuaweiService = serviceProvider.GetUtilityHuaweiService();
            _offeringHuaweiService = serviceProvider.GetOfferingHuaweiService();
            _clientMsisdnRepository = serviceProvider.GetClientMsisdnRepository();
            _poolRepository = serviceProvider.GetPromoCodePoolRepository();
            _poolPlanRepository = serviceProvider.GetPromoCodePoolPlanRepository();
            _smsService = serviceProvider.GetSmsService();
            _clientRepository = serviceProvider.GetClientRepository();
        }

        #region Batch Management

        /// <summary>
        /// Validates the prefix and stores a new batch with TotalCodesCount 0, then adds any
        /// per-plan rows and returns the batch re-read through GetBatch, so the result includes the
        /// stored plan rows and ids.
        /// </summary>
        public async Task<PromoCodeBatchDTO> CreateBatch(CreateBatchRequest request, string createdBy)
        {
            // Validate prefix
            var validPrefixes = Settings.General.PromoCodePrefixes;
            // A missing or empty prefix list in settings rejects every request, because no prefix
            // can match.
            if (validPrefixes == null || !validPrefixes.Any())
            {
                throw new KSAException(KSAExceptionCode.PromoCode.InvalidPrefix);
            }
            // The prefix is stored upper-case. GenerateRandomCode upper-cases it again, so every
            // code of a batch starts with exactly this text.
            var normalizedPrefix = request.Prefix.ToUpperInvariant();
            if (!validPrefixes.Any(p => p.Equals(normalizedPrefix, StringComparison.OrdinalIgnoreCase)))
            {
                throw new KSAException(KSAExceptionCode.PromoCode.InvalidPrefix);
            }

            // Validate prefix doesn't conflict with referral code prefix
            var referralPrefix = Settings.General.ReferralCodePrefix;
            // The check goes both ways so that neither prefix can be a leading part of the other.
            // With referral prefix "RF", both "RFX" (starts with RF) and "R" (RF starts with R)
            // are refused, while "SUM" passes.
            if (!string.IsNullOrEmpty(referralPrefix))
            {
                if (normalizedPrefix.StartsWith(referralPrefix, StringComparison.OrdinalIgnoreCase) ||
                    referralPrefix.StartsWith(normalizedPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    throw new KSAException(KSAExceptionCode.PromoCode.InvalidPrefix);
                }
            }
            // CreationDate comes from request.StartDate, not the current time, and ExpiryDate
            // takes request.ExpiryMonths as given. ApplyBatchCode and ValidateCode compare that
            // value directly with DateTime.UtcNow.
            var batch = new PromoCodeBatch
            {
                BatchName = request.BatchName,
                Prefix = normalizedPrefix,
                UsageContext = request.UsageContext,
                CreationDate = request.StartDate,
                ExpiryDate = request.ExpiryMonths,
                TotalCodesCount = 0,
                DefaultDiscountPercentage = request.DefaultDiscountPercentage,
                DiscountValidityMonths = request.DiscountValidityMonths,
                PaymentType = request.PaymentType,
                IsActive = true,
                CreatedBy = createdBy
            };

            // The returned entity supplies the Id that the plan rows below reference, so the batch
            // must be added before them.
            var createdBatch = await _batchRepository.Add(batch);

            // Add per-plan discounts if provided
            if (request.PlanDiscounts != null && request.PlanDiscounts.Any())
            {
                foreach (var pd in request.PlanDiscounts)
                {
                    // Unlike AddPlanDiscount, these rows are not checked against the cached plan
                    // lists and are not merged with existing rows; each request entry becomes its
                    // own row.
                    await _batchPlanRepository.Add(new PromoCodeBatchPlan
                    {
                        BatchId = createdBatch.Id,
                        PlanOfferingId = pd.OfferingId,
                        DiscountedOfferId = pd.DiscountedOfferId,
                        ToBeDeletedSecondaryOfferId = pd.ToBeDeletedSecondaryOfferId,
                        PlanType = pd.PlanType,
                        DiscountPercentage = pd.DiscountPercentage,
                        IsActive = true
                    });
                }
            }

            // Re-reading through GetBatch returns the same shape as the other getters, with the
            // plan discounts just stored.
            return await GetBatch(createdBatch.Id);
        }

        /// <summary>
        /// Throws BatchNotFound for an unknown id, then attaches every row GetByBatchId returns for
        /// that batch.
        /// </summary>
        public async Task<PromoCodeBatchDTO> GetBatch(int batchId)
        {
            var batch = await _batchRepository.GetById(batchId);
            if (batch == null)
                throw new KSAException(KSAExceptionCode.PromoCode.BatchNotFound);

            var planDiscounts = await _batchPlanRepository.GetByBatchId(batchId);
            return MapToDTO(batch, planDiscounts);
        }

        /// <summary>
        /// Makes one plan-row query per batch, so the number of repository calls grows with the
        /// number of batches.
        /// </summary>
        public async Task<IEnumerable<PromoCodeBatchDTO>> GetAllBatches()
        {
            var batches = await _batchRepository.GetAll();
            var result = new List<PromoCodeBatchDTO>();

            foreach (var batch in batches)
            {
                var planDiscounts = await _batchPlanRepository.GetByBatchId(batch.Id);
                result.Add(MapToDTO(batch, planDiscounts));
            }

            return result;
        }

        /// <summary>
        /// Which batches count as active is decided by the repository's GetActiveBatches. The
        /// per-batch plan loading matches GetAllBatches.
        /// </summary>
        public async Task<IEnumerable<PromoCodeBatchDTO>> GetActiveBatches()
        {
            var batches = await _batchRepository.GetActiveBatches();
            var result = new List<PromoCodeBatchDTO>();

            foreach (var batch in batches)
            {
                var planDiscounts = await _batchPlanRepository.GetByBatchId(batch.Id);
                result.Add(MapToDTO(batch, planDiscounts));
            }

            return result;
        }

        /// <summary>
        /// Only the active flag can change here. An inactive batch makes GenerateCodes and
        /// ApplyBatchCode throw BatchInactive and makes ValidateCode return false.
        /// </summary>
        public async Task UpdateBatch(int batchId, bool isActive)
        {
            var batch = await _batchRepository.GetById(batchId);
            if (batch == null)
                throw new KSAException(KSAExceptionCode.PromoCode.BatchNotFound);
            batch.IsActive = isActive;
            await _batchRepository.Update(batch);
        }

        #endregion

        #region Plan Discounts

        /// <summary>
        /// Upserts one plan row for a batch. The batch must exist, the offering must appear in the
        /// cached plan list for its type, and then a row for the same batch, offering and plan type
        /// is updated, or a new row is added.
        /// </summary>
        public async Task<PromoCodeBatchPlanDTO> AddPlanDiscount(AddPlanDiscountRequest request)
        {
            var batch = await _batchRepository.GetById(request.BatchId);
            if (batch == null)
                throw new KSAException(KSAExceptionCode.PromoCode.BatchNotFound);

            // Validate plan exists
            if (request.PlanType == PromoCodePlanType.Secondary)
            {
                // Validation uses the cached secondary plan list. A plan added to storage but not
                // yet in that cache is reported as PlanNotFound.
                var plans = await _secondaryPlanService.GetCachedSecondaryPlans();
                var plan = plans.Where(s => s.OfferingId == request.OfferingId).FirstOrDefault();
                if (plan == null)
                    throw new KSAException(KSAExceptionCode.Plan.PlanNotFound);
            }
            else if (request.PlanType == PromoCodePlanType.Primary)
            {
                // Plan types other than Primary and Secondary skip this existence check entirely.
                var plans = await _primaryPlanService.GetCachedPrimaryPlans();
                var plan = plans.Where(p => p.OfferingId == request.OfferingId).FirstOrDefault();
                if (plan == null)
                    throw new KSAException(KSAExceptionCode.Plan.PlanNotFound);
            }

            // Check for duplicate — update if exists
            var existingDiscount = await _batchPlanRepository.GetByBatchAndPlan(request.BatchId, request.OfferingId, request.PlanType);
            // An existing row gets new discount and offer ids and is set active again. This also
            // revives a row earlier switched off by RemovePlanDiscount instead of adding a second
            // one.
            if (existingDiscount != null)
            {
                existingDiscount.DiscountPercentage = request.DiscountPercentage;
                existingDiscount.PlanOfferingId = request.OfferingId;
                existingDiscount.DiscountedOfferId = request.DiscountedOfferId;
                existingDiscount.ToBeDeletedSecondaryOfferId = request.ToBeDeletedSecondaryOfferId;
                existingDiscount.IsActive = true;
                await _batchPlanRepository.Update(existingDiscount);
                return MapToPlanDTO(existingDiscount);
            }

            // New rows always start active. A DiscountPercentage of 0 here means ApplyBatchCode
            // and ApplyBatchCodeForPromo fall back to the batch default.
            var planDiscount = new PromoCodeBatchPlan
            {
                BatchId = request.BatchId,
                PlanOfferingId = request.OfferingId,
                DiscountedOfferId = request.DiscountedOfferId,
                ToBeDeletedSecondaryOfferId = request.ToBeDeletedSecondaryOfferId,
                PlanType = request.PlanType,
                DiscountPercentage = request.DiscountPercentage,
                IsActive = true
            };
            var createdPlan = await _batchPlanRepository.Add(planDiscount);
            return MapToPlanDTO(createdPlan);
        }

        /// <summary>
        /// Returns whatever GetByBatchId yields, active or not as the repository decides, without
        /// checking that the batch exists.
        /// </summary>
        public async Task<IEnumerable<PromoCodeBatchPlanDTO>> GetPlanDiscounts(int batchId)
        {
            var plans = await _batchPlanRepository.GetByBatchId(batchId);
            return plans.Select(MapToPlanDTO);
        }

        /// <summary>
        /// Soft delete: the row stays stored with IsActive false. An unknown id is silently ignored
        /// rather than raising an error.
        /// </summary>
        public async Task RemovePlanDiscount(int batchPlanId)
        {
            var plan = await _batchPlanRepository.Find(batchPlanId);
            if (plan != null)
            {
                plan.IsActive = false;
                await _batchPlanRepository.Update(plan);
            }
        }

        /// <summary>
        /// Like RemovePlanDiscount, an unknown id is a silent no-op. UpdatePoolPlanStatus, by
        /// contrast, throws PoolPlanNotFound.
        /// </summary>
        public async Task UpdatePlanDiscountStatus(int batchPlanId, bool isActive)
        {
            var plan = await _batchPlanRepository.Find(batchPlanId);
            if (plan != null)
            {
                plan.IsActive = isActive;
                await _batchPlanRepository.Update(plan);
            }
        }

        #endregion

        #region Bulk Plan Discounts

        /// <summary>
        /// Bulk version of AddPlanDiscount without the cached-plan existence check. Existing rows
        /// are updated one by one as they are found, and all new rows are inserted together in a
        /// single AddMany at the end.
        /// </summary>
        public async Task<IEnumerable<PromoCodeBatchPlanDTO>> AddPlanDiscounts(List<AddPlanDiscountRequest> requests)
        {
            // A null or empty list returns an empty sequence without touching storage.
            if (requests == null || !requests.Any())
                return Enumerable.Empty<PromoCodeBatchPlanDTO>();

            // Validate all batch IDs exist
            var batchIds = requests.Select(r => r.BatchId).Distinct();
            // Every distinct batch id is checked before anything is written, so one unknown batch
            // id fails the whole call with no rows changed.
            foreach (var batchId in batchIds)
            {
                var batch = await _batchRepository.GetById(batchId);
                if (batch == null)
                    throw new KSAException(KSAExceptionCode.PromoCode.BatchNotFound);
            }

            // Results list updated rows first, in request order, followed by all newly inserted
            // rows.
            var results = new List<PromoCodeBatchPlanDTO>();
            var toInsert = new List<PromoCodeBatchPlan>();

            foreach (var batchId in batchIds)
            {
                // Get existing plan discounts for this batch once
                var existingPlans = await _batchPlanRepository.GetByBatchId(batchId);

                // Requests are grouped by batch, so existing rows are loaded once per batch rather
                // than once per request.
                var batchRequests = requests.Where(r => r.BatchId == batchId);
                foreach (var request in batchRequests)
                {
                    // A match needs both the offering id and the plan type, so the same offering
                    // may have separate Primary and Secondary rows under one batch.
                    var existingDiscount = existingPlans
                        .FirstOrDefault(p => p.PlanOfferingId == request.OfferingId && p.PlanType == request.PlanType);

                    if (existingDiscount != null)
                    {
                        existingDiscount.DiscountPercentage = request.DiscountPercentage;
                        existingDiscount.PlanOfferingId = request.OfferingId;
                        existingDiscount.DiscountedOfferId = request.DiscountedOfferId;
                        existingDiscount.ToBeDeletedSecondaryOfferId = request.ToBeDeletedSecondaryOfferId;
                        existingDiscount.IsActive = true;
                        await _batchPlanRepository.Update(existingDiscount);
                        results.Add(MapToPlanDTO(existingDiscount));
                    }
                    else
                    {
                        var planDiscount = new PromoCodeBatchPlan
                        {
                            BatchId = request.BatchId,
                            PlanOfferingId = request.OfferingId,
                            DiscountedOfferId = request.DiscountedOfferId,
                            ToBeDeletedSecondaryOfferId = request.ToBeDeletedSecondaryOfferId,
                            PlanType = request.PlanType,
                            DiscountPercentage = request.DiscountPercentage,
                            IsActive = true
                        };
                        // New rows are only collected here. Nothing is stored for them until the
                        // AddMany below, after all updates have been made.
                        toInsert.Add(planDiscount);
                    }
                }
            }

            // Batch insert new plan discounts
            if (toInsert.Any())
            {
                // One insert for all batches in the request. If it fails, the updates made earlier
                // in this call are not undone by this method.
                await _batchPlanRepository.AddMany(toInsert);
                results.AddRange(toInsert.Select(MapToPlanDTO));
            }

            return results;
        }

        #endregion

        #region Code Generation

        /// <summary>
        /// Produces unique codes and export rows for a batch but stores nothing. The caller must
        /// pass the result to SaveGeneratedCodes to persist the codes and raise TotalCodesCount.
        /// </summary>
        public async Task<GenerateCodesResult> GenerateCodes(GenerateCodesRequest request)
        {
            var batch = await _batchRepository.GetById(request.BatchId);
            if (batch == null)
                throw new KSAException(KSAExceptionCode.PromoCode.BatchNotFound);

            if (!batch.IsActive)
                throw new KSAException(KSAExceptionCode.PromoCode.BatchInactive);

            // Together with the next check, Count must be from 1 to 10,000 inclusive.
            if (request.Count <= 0)
                throw new KSAException(KSAExceptionCode.PromoCode.InvalidCodeCount);

            if (request.Count > 10000)
                throw new KSAException(KSAExceptionCode.PromoCode.CodeCountExceedsLimit);

            // Total = prefix + random code must not exceed 15 characters
            if (batch.Prefix.Length + 6 > 15)
                throw new KSAException(KSAExceptionCode.PromoCode.InvalidPrefix);

            // With the six-character random part and the 15-character limit above, prefixes of up
            // to nine characters pass. A six-letter prefix gives 12-character codes, while a
            // ten-letter prefix is refused.
            var generatedCodes = new List<string>();
            var exportModels = new List<PromoCodeExportDTO>();

            // Tracks codes produced in this call, because they are not yet in the repository and
            // CodeExists would not see them.
            var existingCodes = new HashSet<string>();

            // Build the plan discount text for export
            var planDiscounts = await _batchPlanRepository.GetByBatchId(batch.Id);
            // Every export row carries the same summary. For example, rows for offerings A at 20
            // and B at 15 give "A: 20%, B: 15%", and a batch with no rows gives "N/A".
            var planDiscountText = planDiscounts.Any()
                ? string.Join(", ", planDiscounts.Select(pd => $"{pd.PlanOfferingId}: {pd.DiscountPercentage}%"))
                : "N/A";

            // One cryptographic generator is shared by all iterations and disposed when the loop
            // ends.
            using (var rng = RandomNumberGenerator.Create())
            {
                for (int i = 0; i < request.Count; i++)
                {
                    string code;
                    bool codeExists;
                    // Retries until a code is new both within this call and in storage. Each retry
                    // costs another repository call only when the in-memory set does not already
                    // reject the code.
                    do
                    {
                        code = GenerateRandomCode(batch.Prefix, 6, rng);
                        codeExists = existingCodes.Contains(code);

                        if (!codeExists)
                        {
                            // The repository is queried only for codes not already rejected by the
                            // in-memory set.
                            codeExists = await _promoCodeRepository.CodeExists(code);
                        }
                    }
                    while (codeExists);

                    existingCodes.Add(code);
                    generatedCodes.Add(code);

                    // Dates are formatted as "yyyy-MM-dd HH:mm:ss", and a batch with no
                    // PaymentType is exported as "All".
                    exportModels.Add(new PromoCodeExportDTO
                    {
                        PromoCode = code,
                        BatchName = batch.BatchName,
                        Prefix = batch.Prefix,
                        DefaultDiscountPercentage = batch.DefaultDiscountPercentage,
                        PlanDiscountPercentage = planDiscountText,
                        PaymentType = batch.PaymentType?.ToString() ?? "All",
                        CreationDate = batch.CreationDate.ToString("yyyy-MM-dd HH:mm:ss"),
                        ExpiryDate = batch.ExpiryDate.ToString("yyyy-MM-dd HH:mm:ss")
                    });
                }
            }

            // Count echoes the request. Since the loop runs until exactly that many unique codes
            // exist, it equals GeneratedCodes.Count.
            return new GenerateCodesResult
            {
                ExportModels = exportModels,
                GeneratedCodes = generatedCodes,
                BatchId = batch.Id,
                Count = request.Count
            };
        }

        /// <summary>
        /// Stores the codes from GenerateCodes in chunks and then adds result.Count to the batch
        /// total. If a chunk fails, the exception escapes before the total is updated.
        /// </summary>
        public async Task SaveGeneratedCodes(GenerateCodesResult result)
        {
            var promoCodeEntities = result.GeneratedCodes
                .Select(code => new PromoCode { BatchId = result.BatchId, Code = code })
                .ToList();

            await BatchInsertCodes(promoCodeEntities);

            var batch = await _batchRepository.GetById(result.BatchId);
            // For example, a batch holding 500 codes that saves a 200-code result ends with
            // TotalCodesCount 700.
            batch.TotalCodesCount += result.Count;
            await _batchRepository.Update(batch);
        }

        /// <summary>
        /// Returns the configured prefix list, or an empty list when the setting is null, so
        /// callers never get null.
        /// </summary>
        public List<string> GetAvailablePrefixes()
        {
            return Settings.General.PromoCodePrefixes ?? new List<string>();
        }

        #endregion

        #region Apply/Redeem Codes

        /// <summary>
        /// Entry point for applying a code. It returns an ApplyPromoCodeResultDTO for the
        /// Acquisition flow or a PromoCodeOfferResultDTO for the Offers flow, which is why the
        /// declared type is object.
        /// </summary>
        public async Task<object> ApplyCode(ApplyPromoCodeRequest request, int clientId, ServiceLanguage language)
        {
            Logger.LogInformation("[PromoCode] ApplyCode API called | Request=[Code={Code}, Msisdn={Msisdn}, OfferId={OfferId}, UsageContext={UsageContext}, IsMNP={IsMNP}, ExtraSimCount={ExtraSimCount}, CommitmentId={CommitmentId}] | ClientId={ClientId} | Language={Language}",
                request.Code, request.PhoneNumber, request.OfferingId, request.UsageContext, request.IsMNP, request.ExtraSimCount, request.CommitmentId, clientId, language);

            // The trimmed code is written back into the request, so every later lookup and log row
            // uses the trimmed form.
            request.Code = request.Code.Trim();

            // Validate usage context
            if (request.UsageContext != PromoCodeUsageContext.Acquisition && request.UsageContext != PromoCodeUsageContext.Offers)
                throw new KSAException(KSAExceptionCode.PromoCode.InvalidUsageContext);

            // The number is checked after stripping the country code. Any number whose first
            // remaining digit is '8' is refused; an empty result gives '\0' and passes.
            if (request.PhoneNumber.RemoveCountryCode().ElementAtOrDefault(0) == '8')
                throw new KSAException(KSAExceptionCode.PromoCode.MobilityNumberNotAllowed);

            // Check pool codes first
            var pool = await _poolRepository.GetByCode(request.Code);
            // Pool codes win: a code present both as a pool and as a batch code is always handled
            // as a pool. CreatePool refuses pool codes that already exist as batch codes.
            if (pool != null)
                return await ApplyPoolCode(pool, request, clientId, language);

            // Look up code
            var promoCode = await _promoCodeRepository.GetByCode(request.Code);
            // Only reached when no pool matches. The batch code is then checked against its batch
            // in ApplyBatchCode.
            if (promoCode != null)
                return await ApplyBatchCode(promoCode, request, clientId, language);

            // Neither a pool nor a batch code matched the trimmed text.
            throw new KSAException(KSAExceptionCode.PromoCode.CodeNotFound);
        }

        /// <summary>
        /// Checks the batch (exists, active, not expired, context allowed) and that the code is not
        /// used anywhere. Offers requests then go to ApplyBatchCodeForPromo; Acquisition requests
        /// price a primary plan and record an Added acquisition row.
        /// </summary>
        private async Task<object> ApplyBatchCode(PromoCode promoCode, ApplyPromoCodeRequest request, int clientId, ServiceLanguage language)
        {
            var batch = await _batchRepository.GetById(promoCode.BatchId);
            if (batch == null)
                throw new KSAException(KSAExceptionCode.PromoCode.BatchNotFound);

            if (!batch.IsActive)
                throw new KSAException(KSAExceptionCode.PromoCode.BatchInactive);

            // Expiry is compared with UTC now, so a batch expiring earlier today in UTC is already
            // rejected.
            if (batch.ExpiryDate < DateTime.UtcNow)
                throw new KSAException(KSAExceptionCode.PromoCode.CodeExpired);

            // ApplyCode has already limited the request to Acquisition or Offers, so this tests
            // whether the batch's flags include that one context.
            if (!batch.UsageContext.HasFlag(request.UsageContext))
                throw new KSAException(KSAExceptionCode.PromoCode.InvalidUsageContext);

            // Reset Redeemed back to Added so the resilient workflow can retry the same
            // promo code without creating an additional row. Only applies to the Offers flow.
            if (request.UsageContext == PromoCodeUsageContext.Offers)
            {
                // This reset runs before IsCodeUsed on purpose. Once this client's Redeemed row is
                // back to Added, it no longer counts as a use, so the same client can re-apply the
                // code.
                var redeemedLog = await _offersPromoLogRepository.GetPromoLog(clientId, request.PhoneNumber, request.Code);
                if (redeemedLog != null && redeemedLog.Status == OfferPromoStatus.Redeemed)
                {
                    redeemedLog.Status = OfferPromoStatus.Added;
                    redeemedLog.ModifiedDate = DateTime.UtcNow;
                    await _offersPromoLogRepository.Update(redeemedLog);
                    Logger.LogInformation("[PromoCode] Reset Redeemed->Added | Source=Batch | Code={Code} | Msisdn={Msisdn} | ClientId={ClientId}",
                        request.Code, request.PhoneNumber, clientId);
                }
            }

            // Check code hasn't been used
            if (await IsCodeUsed(request.Code))
                throw new KSAException(KSAExceptionCode.PromoCode.CodeAlreadyUsed);

            // The Offers flow ends here. The plan, payment type and pricing steps below apply only
            // to Acquisition.
            if (request.UsageContext == PromoCodeUsageContext.Offers)
            {
                return await ApplyBatchCodeForPromo(batch, request, clientId, language);
            }

            // Get primary plan discount for this batch
            var batchPlanDiscounts = await _batchPlanRepository.GetByBatchId(batch.Id);
            // The request's OfferingId must match a Primary row of this batch. A batch with no row
            // for that offering throws BatchPlanNotFound even if it has a default discount.
            var primaryBatchPlan = batchPlanDiscounts
                .FirstOrDefault(bp => bp.PlanType == PromoCodePlanType.Primary && bp.PlanOfferingId == request.OfferingId);

            if (primaryBatchPlan == null)
                throw new KSAException(KSAExceptionCode.PromoCode.BatchPlanNotFound);

            // Validate payment type restriction
            var planInfo = await _primaryPlanRepository.Get(primaryBatchPlan.PlanOfferingId);
            if (planInfo == null)
                throw new KSAException(KSAExceptionCode.Plan.PlanNotFound);

            // A batch without a PaymentType accepts any plan; otherwise the primary plan's payment
            // type must match exactly.
            if (batch.PaymentType.HasValue && batch.PaymentType != planInfo.PaymentType)
                throw new KSAException(KSAExceptionCode.PromoCode.PaymentTypeMismatch);

            // Determine discount percentage
            var discountPercentage = primaryBatchPlan.DiscountPercentage > 0
                ? primaryBatchPlan.DiscountPercentage
                : batch.DefaultDiscountPercentage;
            // The percentage is truncated to an int before pricing, so 12.5 becomes 12. If
            // ApplyDiscount gives 88 for a price of 100 at 12, the discount amount below is 12.
            var discountedPrice = planInfo.Price.ApplyDiscount((int)discountPercentage);
            var discountAmount = planInfo.Price - discountedPrice;

            // Get order summary from Huawei
            try
            {
                // The order summary is requested with the same truncated percentage, so the
                // returned totals and the stored DiscountAmount use one discount value.
                var orderSummary = await _utilityHuaweiService.OrderSummary(
                    new CalOneOffFeeRequest
                    {
                        PhoneNumber = request.PhoneNumber,
                        PrimaryOfferingId = request.OfferingId,
                        IsMNP = request.IsMNP,
                        ExtraSimCount = request.ExtraSimCount,
                        DiscountPercentage = (int)discountPercentage,
                        CommitmentId = request.CommitmentId ?? 0
                    },
                    language,
                    clientId);

                // Create acquisition log entry with status Added
                if (request.UsageContext == PromoCodeUsageContext.Acquisition)
                {
                    // Looks up the latest row by code and number only, while the acquisition log
                    // row stores the client too.
                    var existingAcqLog = await _acquisitionLogRepository.GetLastLog(request.Code, request.PhoneNumber);
                    // A row is added only when none exists or the last one was Cancelled.
                    // Re-applying while the last row is still Added returns fresh pricing without
                    // another row.
                    if (existingAcqLog == null || existingAcqLog.Status == AcquisitionPromoCodeStatus.Cancelled)
                    {
                        // OrderId stays 0 at this stage. RedeemForOrder later appends a Redeemed
                        // row that carries the real order id.
                        await _acquisitionLogRepository.Add(new AcquisitionPromoCodeLog
                        {
                            PromoCode = request.Code,
                            AddedDate = DateTime.UtcNow,
                            ModifiedDate = DateTime.UtcNow,
                            ClientId = clientId,
                            Msisdn = request.PhoneNumber,
                            OrderId = 0, // Order doesn't exist yet at apply time
                            OfferId = request.OfferingId,
                            Price = planInfo.Price,
                            DiscountAmount = discountAmount,
                            Status = AcquisitionPromoCodeStatus.Added,
                            Validity = batch.ExpiryDate,
                            DiscountValidityMonths = batch.DiscountValidityMonths
                        });
                        Logger.LogInformation("[PromoCode] Status: Applied | Source=Batch | Code={Code} | Msisdn={Msisdn} | ClientId={ClientId} | BatchId={BatchId} | Discount={DiscountPercentage:F0}% | FinalPrice={FinalPrice:F2}",
                            request.Code, request.PhoneNumber, clientId, batch.Id, discountPercentage, discountedPrice);
                    }
                }

                // isPromoCode is false for the Acquisition result, while the Offers result sets
                // IsPromoCode true.
                return new ApplyPromoCodeResultDTO
                {
                    originalPrice = planInfo.Price,
                    discount = discountAmount,
                    percentage = discountPercentage,
                    isPromoCode = false,
                    DepositText = orderSummary.DepositText,
                    PriceToPay = orderSummary.PriceToPay,
                    ReceiptFields = orderSummary.ReceiptFields,
                    Totals = orderSummary.Totals
                };
            }
            catch (Exception e)
            {
                // Errors from the order summary or the log write are logged and rethrown
                // unchanged, so the caller still sees the original exception.
                Logger.LogError(e, "Error while applying batch promo code");
                throw;
            }
        }

        /// <summary>
        /// Checks the pool (active, not expired, context allowed), its plan allow-list and its
        /// usage cap, then this number's earlier use. Offers requests go to ApplyPoolCodeForPromo,
        /// and Acquisition requests price a primary plan with an optional per-plan discount.
        /// </summary>
        private async Task<object> ApplyPoolCode(PromoCodePool pool, ApplyPromoCodeRequest request, int clientId, ServiceLanguage language)
        {
            if (!pool.IsActive)
                throw new KSAException(KSAExceptionCode.PromoCode.PoolInactive);

            if (pool.ExpiryDate < DateTime.UtcNow)
                throw new KSAException(KSAExceptionCode.PromoCode.PoolExpired);

            if (!pool.UsageContext.HasFlag(request.UsageContext))
                throw new KSAException(KSAExceptionCode.PromoCode.InvalidUsageContext);

            // Check plan restriction BEFORE consuming usage count
            var planType = request.UsageContext == PromoCodeUsageContext.Acquisition
                ? PromoCodePlanType.Primary
                : PromoCodePlanType.Secondary;

            // Despite its name, validPlanCheck ends up true only when an OfferingId is given and
            // IsPlanAllowed rejects it. An empty OfferingId skips the allow-list entirely.
            bool validPlanCheck = !string.IsNullOrEmpty(request.OfferingId);
            if (validPlanCheck)
            {
                validPlanCheck = !await _poolPlanRepository.IsPlanAllowed(pool.Id, request.OfferingId, planType);
            }

            // For example, in Acquisition with OfferingId "P1" not allowed as Primary for this
            // pool, the flag is true and PromoCodeNotValidForPlan is thrown.
            if (validPlanCheck)
                throw new KSAException(KSAExceptionCode.PromoCode.PromoCodeNotValidForPlan);

            // Check usage limit
            if (pool.CurrentUsageCount >= pool.MaxUsageCount)
                throw new KSAException(KSAExceptionCode.PromoCode.PoolUsageLimitReached);

            // Reset Redeemed back to Added so the resilient workflow can retry the same
            // promo code without creating an additional row. Only applies to the Offers flow.
            if (request.UsageContext == PromoCodeUsageContext.Offers)
            {
                // For pools the reset also gives back a usage count, because RedeemPromo
                // incremented it when this row became Redeemed.
                var redeemedPoolLog = await _offersPromoLogRepository.GetPromoLog(clientId, request.PhoneNumber, request.Code);
                if (redeemedPoolLog != null && redeemedPoolLog.Status == OfferPromoStatus.Redeemed)
                {
                    redeemedPoolLog.Status = OfferPromoStatus.Added;
                    redeemedPoolLog.ModifiedDate = DateTime.UtcNow;
                    await _offersPromoLogRepository.Update(redeemedPoolLog);

                    // Decrement pool usage count since usage was incremented when redeemed
                    await _poolRepository.DecrementUsageCount(pool.Id);
                    Logger.LogInformation("[PromoCode] Reset Redeemed->Added | Source=Pool | Code={Code} | Msisdn={Msisdn} | ClientId={ClientId} | PoolId={PoolId} | Usage decremented",
                        request.Code, request.PhoneNumber, clientId, pool.Id);
                }
            }

            // Check if this user already used this pool code
            if (await IsPoolCodeUsedByUser(request.Code, request.PhoneNumber, clientId, request.UsageContext))
                throw new KSAException(KSAExceptionCode.PromoCode.PoolCodeAlreadyUsedByUser);

            // Offers requests leave here. Primary plan pricing and acquisition logging below run
            // only for Acquisition.
            if (request.UsageContext == PromoCodeUsageContext.Offers)
            {
                return await ApplyPoolCodeForPromo(pool, request, clientId, language);
            }

            // Get primary plan for pricing
            var planInfo = await _primaryPlanRepository.Get(request.OfferingId);
            // The plan is looked up by the request's OfferingId directly, not through a pool plan
            // row, so a pool with no restrictions can still price any existing primary plan.
            if (planInfo == null)
                throw new KSAException(KSAExceptionCode.Plan.PlanNotFound);

            // Validate payment type restriction
            if (pool.PaymentType.HasValue && pool.PaymentType != planInfo.PaymentType)
                throw new KSAException(KSAExceptionCode.PromoCode.PaymentTypeMismatch);

            // Check plan-level discount override
            decimal? planSpecificDiscount = await _poolPlanRepository.GetDiscountForPlan(pool.Id, request.OfferingId, planType);
            // A null from GetDiscountForPlan falls back to the pool default, but a stored 0 is
            // used as 0. With a plan row at 15 and a default of 10, 15 applies.
            var discountPercentage = planSpecificDiscount ?? pool.DefaultDiscountPercentage;
            var discountedPrice = planInfo.Price.ApplyDiscount((int)discountPercentage);
            var discountAmount = planInfo.Price - discountedPrice;

            try
            {
                var orderSummary = await _utilityHuaweiService.OrderSummary(
                    new CalOneOffFeeRequest
                    {
                        PhoneNumber = request.PhoneNumber,
                        PrimaryOfferingId = request.OfferingId,
                        IsMNP = request.IsMNP,
                        ExtraSimCount = request.ExtraSimCount,
                        DiscountPercentage = (int)discountPercentage,
                        CommitmentId = request.CommitmentId ?? 0
                    },
                    language,
                    clientId);

                // The acquisition row rules match the batch path: add only when there is no
                // earlier row or the last one is Cancelled.
                if (request.UsageContext == PromoCodeUsageContext.Acquisition)
                {
                    var existingAcqLog = await _acquisitionLogRepository.GetLastLog(request.Code, request.PhoneNumber);
                    if (existingAcqLog == null || existingAcqLog.Status == AcquisitionPromoCodeStatus.Cancelled)
                    {
                        await _acquisitionLogRepository.Add(new AcquisitionPromoCodeLog
                        {
                            PromoCode = request.Code,
                            AddedDate = DateTime.UtcNow,
                            ModifiedDate = DateTime.UtcNow,
                            ClientId = clientId,
                            Msisdn = request.PhoneNumber,
                            OrderId = 0,
                            OfferId = request.OfferingId,
                            Price = planInfo.Price,
                            DiscountAmount = discountAmount,
                            Status = AcquisitionPromoCodeStatus.Added,
                            Validity = pool.ExpiryDate,
                            DiscountValidityMonths = pool.DiscountValidityMonths
                        });
                        // The logged usage numbers are unchanged by applying; the count moves only
                        // in RedeemForOrder, RedeemPromo and on cancel or reset.
                        Logger.LogInformation("[PromoCode] Status: Applied | Source=Pool | Code={Code} | Msisdn={Msisdn} | ClientId={ClientId} | PoolId={PoolId} | Discount={DiscountPercentage:F0}% | FinalPrice={FinalPrice:F2} | Usage={CurrentUsage}/{MaxUsage}",
                            request.Code, request.PhoneNumber, clientId, pool.Id, discountPercentage, discountedPrice, pool.CurrentUsageCount, pool.MaxUsageCount);
                    }
                }

                return new ApplyPromoCodeResultDTO
                {
                    originalPrice = planInfo.Price,
                    discount = discountAmount,
                    percentage = discountPercentage,
                    isPromoCode = false,
                    DepositText = orderSummary.DepositText,
                    PriceToPay = orderSummary.PriceToPay,
                    ReceiptFields = orderSummary.ReceiptFields,
                    Totals = orderSummary.Totals
                };
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Error while applying pool promo code");
                throw;
            }
        }

        /// <summary>
        /// Decides whether this number has already gone past the Added stage with the code. Added
        /// or Cancelled rows, or no row, count as unused; any other status, such as Redeemed,
        /// counts as used.
        /// </summary>
        private async Task<bool> IsPoolCodeUsedByUser(string code, string msisdn, int clientId, PromoCodeUsageContext context)
        {
            if (context == PromoCodeUsageContext.Acquisition)
            {
                // Unlike the other GetLastLog calls, this overload also filters by client id.
                var log = await _acquisitionLogRepository.GetLastLog(code, clientId, msisdn);
                return log != null && !new[] { AcquisitionPromoCodeStatus.Added, AcquisitionPromoCodeStatus.Cancelled }.Contains(log.Status);
            }
            else
            {
                var log = await _offersPromoLogRepository.GetPromoLog(clientId, msisdn, code);
                return log != null && !new[] { OfferPromoStatus.Added, OfferPromoStatus.Cancelled }.Contains(log.Status);
            }
        }

        /// <summary>
        /// Cancels a code still in the Added state, using the acquisition log first and the offers
        /// log otherwise. It gives back a pool use when a log matches, then returns undiscounted
        /// pricing from a new order summary.
        /// </summary>
        public async Task<ApplyPromoCodeResultDTO> CancelCode(string code, string phoneNumber, int clientId, ServiceLanguage language)
        {
            Logger.LogInformation("[PromoCode] CancelCode API called | Request=[Code={Code}, Msisdn={Msisdn}, ClientId={ClientId}]", code, phoneNumber, clientId);

            // The code is trimmed just as in ApplyCode, so both log lookups use the same stored
            // form.
            code = code.Trim();

            // Search across both acquisition and offers log tables independently
            var acquisitionLog = await _acquisitionLogRepository.GetLastLog(code, phoneNumber);
            // Both logs are read before deciding, because the branch below depends on which one is
            // in the Added state.
            var promoLog = await _offersPromoLogRepository.GetPromoLog(clientId, phoneNumber, code);

            string offeringId;

            // If both logs are Added for this code and number, only the acquisition one is
            // cancelled and the offers row stays Added.
            if (acquisitionLog != null && acquisitionLog.Status == AcquisitionPromoCodeStatus.Added)
            {
                // Cancelling an Acquisition promo code
                offeringId = acquisitionLog.OfferId;

                // Append Cancelled entry (immutable log - append-only)
                await _acquisitionLogRepository.Add(new AcquisitionPromoCodeLog
                {
                    PromoCode = code,
                    AddedDate = DateTime.UtcNow,
                    ModifiedDate = DateTime.UtcNow,
                    ClientId = acquisitionLog.ClientId,
                    Msisdn = phoneNumber,
                    OrderId = acquisitionLog.OrderId,
                    OfferId = acquisitionLog.OfferId,
                    Price = acquisitionLog.Price,
                    DiscountAmount = 0,
                    Status = AcquisitionPromoCodeStatus.Cancelled,
                    Validity = acquisitionLog.Validity
                });
            }
            else if (promoLog != null && promoLog.Status == OfferPromoStatus.Added)
            {
                // Cancelling an Offers promo code
                offeringId = promoLog.SecondaryOfferingId ?? promoLog.PrimaryOfferingId;

                // Update Offers log status to Cancelled
                promoLog.Status = OfferPromoStatus.Cancelled;
                // The offers row is updated in place, so after this a new ApplyCode adds a fresh
                // row for the same client, number and code.
                promoLog.ModifiedDate = DateTime.UtcNow;
                await _offersPromoLogRepository.Update(promoLog);
            }
            else
            {
                // Thrown when neither log is in the Added state, including for codes already
                // redeemed, paid or used.
                throw new KSAException(KSAExceptionCode.PromoCode.CodeNotFound);
            }

            // If the code was part of a pool, decrement the usage count
            var pool = await _poolRepository.GetByCode(code);
            // Any pool with this code can receive a decrement, whichever log was cancelled above.
            if (pool != null)
            {
                // Both matches look at the logs read earlier, regardless of which branch ran, and
                // compare the code exactly.
                bool isAcquisitionMatch = acquisitionLog != null && acquisitionLog.PromoCode == code;
                bool isOfferMatch = promoLog != null && promoLog.PromoCode == code;

                if (isAcquisitionMatch || isOfferMatch)
                {
                    await _poolRepository.DecrementUsageCount(pool.Id);
                }
            }

            // Re-calculate price without discount; an offers code has no offering until a change of offering uses it
            var orderSummary = offeringId == null ? new OrderSummaryResponse() : await _utilityHuaweiService.OrderSummary(
                new CalOneOffFeeRequest { PhoneNumber = phoneNumber, PrimaryOfferingId = offeringId, DiscountPercentage = 0},
                language,
                clientId);

            // originalPrice is not set, so it keeps the DTO's default. When offeringId was null,
            // the totals come from an empty OrderSummaryResponse.
            return new ApplyPromoCodeResultDTO
            {
                discount = 0,
                percentage = 0,
                isPromoCode = false,
                DepositText = orderSummary.DepositText,
                PriceToPay = orderSummary.PriceToPay,
                ReceiptFields = orderSummary.ReceiptFields,
                Totals = orderSummary.Totals
            };
        }

        /// <summary>
        /// Non-throwing check used separately from ApplyCode. It tries batch codes before pools,
        /// the reverse of ApplyCode, and ignores plan restrictions, payment type and per-user
        /// history.
        /// </summary>
        public async Task<bool> ValidateCode(string code, PromoCodeUsageContext context)
        {
            // Check batch codes
            var promoCode = await _promoCodeRepository.GetByCode(code);
            if (promoCode != null)
            {
                var batch = await _batchRepository.GetById(promoCode.BatchId);
                if (batch == null || !batch.IsActive || batch.ExpiryDate < DateTime.UtcNow)
                    return false;

                if (!batch.UsageContext.HasFlag(context))
                    return false;

                // For batch codes any Redeemed, Paid, Activated or Used row for any user makes the
                // code invalid.
                if (await IsCodeUsed(code))
                    return false;

                return true;
            }

            // Check pool codes
            var pool = await _poolRepository.GetByCode(code);
            if (pool != null)
            {
                if (!pool.IsActive || pool.ExpiryDate < DateTime.UtcNow)
                    return false;

                if (!pool.UsageContext.HasFlag(context))
                    return false;

                // A pool with, say, MaxUsageCount 100 and CurrentUsageCount 100 reports invalid;
                // at 99 it is still valid.
                if (pool.CurrentUsageCount >= pool.MaxUsageCount)
                    return false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves an acquisition code from Added to Redeemed for a created order by appending a row
        /// that copies the pricing from the Added row and sets the order id. A pool code also uses
        /// up one count.
        /// </summary>
        public async Task RedeemForOrder(string code, string msisdn, int orderId)
        {
            Logger.LogInformation("[PromoCode] RedeemForOrder API called | Request=[Code={Code}, Msisdn={Msisdn}, OrderId={OrderId}]", code, msisdn, orderId);

            var latestLog = await _acquisitionLogRepository.GetLastLog(code, msisdn);
            // Only the latest row for code and number counts, so a code already Redeemed or
            // Cancelled cannot be redeemed again without being applied again.
            if (latestLog == null || latestLog.Status != AcquisitionPromoCodeStatus.Added)
                throw new KSAException(KSAExceptionCode.PromoCode.CodeNotFound);

            // Price, DiscountAmount, Validity and DiscountValidityMonths are copied forward, so
            // later stages keep the values fixed at apply time.
            await _acquisitionLogRepository.Add(new AcquisitionPromoCodeLog
            {
                PromoCode = code,
                AddedDate = DateTime.UtcNow,
                ModifiedDate = DateTime.UtcNow,
                ClientId = latestLog.ClientId,
                Msisdn = msisdn,
                OrderId = orderId,
                OfferId = latestLog.OfferId,
                Price = latestLog.Price,
                DiscountAmount = latestLog.DiscountAmount,
                Status = AcquisitionPromoCodeStatus.Redeemed,
                Validity = latestLog.Validity,
                DiscountValidityMonths = latestLog.DiscountValidityMonths
            });

            Logger.LogInformation("[PromoCode] Status: Redeemed | Code={Code} | Msisdn={Msisdn} | OrderId={OrderId} | ClientId={ClientId} | DiscountAmount={DiscountAmount:F2}",
                code, msisdn, orderId, latestLog.ClientId, latestLog.DiscountAmount);

            // If the code belongs to a pool, increment the usage count
            var pool = await _poolRepository.GetByCode(code);
            // The pool count rises at redemption, not at apply; CancelCode and the Offers reset in
            // ApplyPoolCode decrement it.
            if (pool != null)
            {
                await _poolRepository.IncrementUsageCount(pool.Id);
            }
        }

        /// <summary>
        /// Next acquisition stage after RedeemForOrder. The row is found by order and code, must be
        /// Redeemed, and a Paid row is appended with the same values.
        /// </summary>
        public async Task MarkAsPaid(string code, int orderId)
        {
            var latestLog = await _acquisitionLogRepository.GetPromoLogByOrderAndPromo(orderId, code);

            if (latestLog == null || latestLog.Status != AcquisitionPromoCodeStatus.Redeemed)
                throw new KSAException(KSAExceptionCode.PromoCode.CodeNotFound);

            await _acquisitionLogRepository.Add(new AcquisitionPromoCodeLog
            {
                PromoCode = code,
                AddedDate = DateTime.UtcNow,
                ModifiedDate = DateTime.UtcNow,
                ClientId = latestLog.ClientId,
                Msisdn = latestLog.Msisdn,
                OrderId = orderId,
                OfferId = latestLog.OfferId,
                Price = latestLog.Price,
                DiscountAmount = latestLog.DiscountAmount,
                Status = AcquisitionPromoCodeStatus.Paid,
                Validity = latestLog.Validity,
                DiscountValidityMonths = latestLog.DiscountValidityMonths
            });
        }

        /// <summary>
        /// Final acquisition stage. The latest row for code and number must be Paid; an Activated
        /// row is appended and becomes what SendPromoCodeActivationSms looks for.
        /// </summary>
        public async Task MarkAsActivated(string code, string msisdn)
        {
            var latestLog = await _acquisitionLogRepository.GetLastLog(code, msisdn);

            if (latestLog == null || latestLog.Status != AcquisitionPromoCodeStatus.Paid)
                throw new KSAException(KSAExceptionCode.PromoCode.CodeNotFound);

            await _acquisitionLogRepository.Add(new AcquisitionPromoCodeLog
            {
                PromoCode = code,
                AddedDate = DateTime.UtcNow,
                ModifiedDate = DateTime.UtcNow,
                ClientId = latestLog.ClientId,
                Msisdn = msisdn,
                OrderId = latestLog.OrderId,
                OfferId = latestLog.OfferId,
                Price = latestLog.Price,
                DiscountAmount = latestLog.DiscountAmount,
                Status = AcquisitionPromoCodeStatus.Activated,
                Validity = latestLog.Validity,
                DiscountValidityMonths = latestLog.DiscountValidityMonths
            });
        }

        /// <summary>
        /// Moves an offers code from Added to Redeemed for a client's number. Before that it clears
        /// this user's other Redeemed promos, and for a pool code it uses up one count.
        /// </summary>
        public async Task RedeemPromo(string code, string msisdn, int clientId)
        {
            // The number is stripped of its country code before both the client check and the log
            // lookup, so the offers row must have been stored in that same form.
            msisdn = msisdn.RemoveCountryCode();

            var client = await _clientMsisdnRepository.Get(clientId, msisdn);
            if (client == null)
                throw new KSAException(KSAExceptionCode.Client.ClientNotFound);

            // Only an Added row can be redeemed; a row already Redeemed, Used or Cancelled gives
            // CodeNotFound.
            var log = await _offersPromoLogRepository.GetPromoLog(clientId, msisdn, code);
            if (log == null || log.Status != OfferPromoStatus.Added)
                throw new KSAException(KSAExceptionCode.PromoCode.CodeNotFound);

            // Cancel other redeemed but unapplied promos of this user
            try
            {
                // Runs before this code's own row changes, and passes the code so that its row is
                // excluded from the cleanup.
                await DeleteUnappliedPromos(clientId, msisdn, code);
            }
            catch (Exception e)
            {
                // Cleanup failures are logged and ignored, so the redemption below still happens.
                Logger.LogError(e, "Error occurred while deleting unapplied promos for user: " + msisdn);
            }
            
            // First redeem without using external apis
            if (log.Status == OfferPromoStatus.Added)
            {
                // Check if the code belongs to a pool — increment usage count
                var pool = await _poolRepository.GetByCode(code);
                // The increment happens before the row update. If the update then fails, the pool
                // count has already risen.
                if (pool != null)
                {
                    await _poolRepository.IncrementUsageCount(pool.Id);
                }

                log.Status = OfferPromoStatus.Redeemed;
                log.ModifiedDate = DateTime.UtcNow;
                await _offersPromoLogRepository.Update(log);
            }

        }


        /// <summary>
        /// For every Redeemed offers row of this client and number except the given code, removes
        /// the linked supplementary offering from the subscriber where one is recorded, then sets
        /// the row to Cancelled.
        /// </summary>
        private async Task DeleteUnappliedPromos(int clientId, string msisdn, string exceptPromoCode = null)
        {
            // The exclusion is passed to the repository, so with exceptPromoCode null all Redeemed
            // rows are selected.
            var promos = await _offersPromoLogRepository.GetPromoLogs(clientId, msisdn, OfferPromoStatus.Redeemed, exceptPromoCode);
            if (promos != null && promos.Any())
            {
                Logger.LogInformation($"@DeleteUnappliedPromos: Found {promos.Count()} Redeemed Promos for {msisdn}.");
                foreach (var redeemedLog in promos)
                {

                    // Rows without a ToBeDeletedSecondaryOfferId are simply cancelled, with no
                    // external call.
                    if (!string.IsNullOrEmpty(redeemedLog.ToBeDeletedSecondaryOfferId))
                    {
                        Logger.LogInformation("@DeleteUnappliedPromos: Deleting offer " + redeemedLog.ToBeDeletedSecondaryOfferId + " from log id: " + redeemedLog.Id + " with status " + (int)redeemedLog.Status + ".");
                        try
                        {
                            // Only the OfferingNotSubscribed error is absorbed. Any other failure
                            // leaves the loop, so this row and later rows stay Redeemed.
                            await _offeringHuaweiService.CancelSupplementaryOffering(new CancelOffering { PhoneNumber = msisdn, OfferingId = redeemedLog.ToBeDeletedSecondaryOfferId }, "0");
                        }
                        catch (KSAException e) when (e.Code is KSAExceptionCode.Huawei huaweiCode && huaweiCode == KSAExceptionCode.Huawei.OfferingNotSubscribed)
                        {
                            // Check for Huawei exception since the offer may already be deleted or the subscriber may not have the offer.
                            Logger.LogInformation("The subscriber has not subscribed the offering. While deleting offer " + redeemedLog.ToBeDeletedSecondaryOfferId + " from log id: " + redeemedLog.Id + ".");
                        }
                    }

                    // Reached after a successful cancellation or after the subscriber turned out
                    // not to hold the offering.
                    redeemedLog.Status = OfferPromoStatus.Cancelled;
                    redeemedLog.ModifiedDate = DateTime.UtcNow;
                    await _offersPromoLogRepository.Update(redeemedLog);
                }
            }
        }

        /// <summary>
        /// Final offers stage. Finds this number's Redeemed row for the code, marks it Used and
        /// records which secondary offering it was applied to.
        /// </summary>
        public async Task ApplyOffer(string code, string msisdn, string secondaryOfferingId)
        {
            var promoLogs = await _offersPromoLogRepository.GetPromoLogs(msisdn, OfferPromoStatus.Redeemed);
            // Rows are matched by number and exact code only, not by client, and the first match
            // is taken.
            var log = promoLogs.FirstOrDefault(l => l.PromoCode == code);
            if (log == null)
                throw new KSAException(KSAExceptionCode.PromoCode.CodeNotFound);

            log.Status = OfferPromoStatus.Used;
            log.SecondaryOfferingId = secondaryOfferingId;
            log.ModifiedDate = DateTime.UtcNow;
            await _offersPromoLogRepository.Update(log);
        }

        /// <summary>
        /// Cancels a Redeemed offers row for the number and code. Unlike CancelCode it neither
        /// touches pool counts nor requests new pricing.
        /// </summary>
        public async Task DeletePromo(string code, string msisdn)
        {
            var promoLogs = await _offersPromoLogRepository.GetPromoLogs(msisdn, OfferPromoStatus.Redeemed);
            var log = promoLogs.FirstOrDefault(l => l.PromoCode == code);
            if (log == null)
                throw new KSAException(KSAExceptionCode.PromoCode.CodeNotFound);
            
            log.Status = OfferPromoStatus.Cancelled;
            log.ModifiedDate = DateTime.UtcNow;
            await _offersPromoLogRepository.Update(log);
        }

        /// <summary>
        /// Plain lookup by order and code with no status check; the result may be null.
        /// </summary>
        public async Task<AcquisitionPromoCodeLog> GetAcquisitionLogForOrder(int orderId, string promoCode)
        {
            return await _acquisitionLogRepository.GetPromoLogByOrderAndPromo(orderId, promoCode);
        }

        /// <summary>
        /// Global, not per-user. Any acquisition row at Redeemed, Paid or Activated, or any offers
        /// row at Redeemed or Used, marks the code as used for everyone, which makes batch codes
        /// single-use.
        /// </summary>
        public async Task<bool> IsCodeUsed(string code)
        {
            var acquisitionLogs = await _acquisitionLogRepository.GetPromoLogs(code);
            if (acquisitionLogs.Any(l => l.Status == AcquisitionPromoCodeStatus.Redeemed
                || l.Status == AcquisitionPromoCodeStatus.Paid
                || l.Status == AcquisitionPromoCodeStatus.Activated))
            {
                return true;
            }
            var offersLogs = await _offersPromoLogRepository.GetPromoLogs(code);
            if (offersLogs.Any(l => l.Status == OfferPromoStatus.Redeemed
                || l.Status == OfferPromoStatus.Used))
            {
                return true;
            }
            return false;
        }

        #endregion

        #region Private Helper Methods

        /// <summary>
        /// Builds prefix plus length random characters from A-Z and 0-9, then mixes the letter
        /// case. Twice as many bytes as characters are drawn: the first half picks characters and
        /// the second half picks case.
        /// </summary>
        private string GenerateRandomCode(string prefix, int length, RandomNumberGenerator rng)
        {
            var charSet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            var charArray = new char[length];
            var byteArray = new byte[length * 2];
            rng.GetBytes(byteArray);

            for (int i = 0; i < length; i++)
            {
                // Each byte is reduced modulo 36. For example, byte 200 gives 200 % 36 = 20, which
                // selects 'U'; byte 40 gives 4, which selects 'E'.
                charArray[i] = charSet[byteArray[i] % charSet.Length];
            }

            var randomPart = new string(charArray);
            // The offset equals length, so character i gets its case from byteArray[length + i]
            // and never from the byte that chose it.
            var mixedCasePart = MixCase(randomPart, byteArray, length);
            return prefix.ToUpperInvariant() + mixedCasePart;
        }

        /// <summary>
        /// Digits pass through unchanged, and each letter becomes lower-case when its byte is even
        /// and upper-case when it is odd.
        /// </summary>
        private string MixCase(string input, byte[] caseBytes, int offset)
        {
            var result = new char[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                if (char.IsLetter(input[i]))
                {
                    // With caseBytes[offset + i] = 7 an 'E' stays 'E'; with 8 it becomes 'e'.
                    result[i] = caseBytes[offset + i] % 2 == 0
                        ? char.ToLower(input[i])
                        : char.ToUpper(input[i]);
                }
                else
                {
                    result[i] = input[i];
                }
            }
            return new string(result);
        }

        /// <summary>
        /// Splits the list into consecutive chunks of BatchSize by index division. Index 2999 falls
        /// in chunk 0 and index 3000 in chunk 1, and chunks are inserted in order, one AddMany
        /// each.
        /// </summary>
        private async Task BatchInsertCodes(List<PromoCode> promoCodes)
        {
            var batches = promoCodes
                .Select((code, index) => new { code, index })
                .GroupBy(x => x.index / BatchSize)
                .Select(g => g.Select(x => x.code).ToList())
                .ToList();

            foreach (var batch in batches)
            {
                try
                {
                    await _promoCodeRepository.AddMany(batch);
                }
                catch (Exception e)
                {
                    // The failing chunk's size is logged and the exception rethrown. Chunks before
                    // it have already been passed to AddMany.
                    Logger.LogError(e, $"Error inserting batch of {batch.Count} promo codes");
                    throw;
                }
            }
        }

        /// <summary>
        /// Offers flow for a batch code. Builds a discounted view of each secondary plan linked to
        /// the batch, records an Added offers row unless one is already Added or Redeemed, and
        /// returns the views cheapest first.
        /// </summary>
        private async Task<PromoCodeOfferResultDTO> ApplyBatchCodeForPromo(PromoCodeBatch batch, ApplyPromoCodeRequest request, int clientId, ServiceLanguage language)
        {
            // Get ALL secondary plan discounts for this batch (a batch can have multiple secondary plan rows)
            var batchPlanDiscounts = await _batchPlanRepository.GetByBatchId(batch.Id);
            var secondaryBatchPlans = batchPlanDiscounts.Where(bp => bp.PlanType == PromoCodePlanType.Secondary).ToList();

            // A batch with no secondary rows cannot serve the Offers flow and reports
            // BatchNotFound even though the batch exists.
            if (!secondaryBatchPlans.Any())
                throw new KSAException(KSAExceptionCode.PromoCode.BatchNotFound);

            var promoOffers = new List<PromoOfferInfoDTO>();

            foreach (var batchPlan in secondaryBatchPlans)
            {
                // Rows whose plan cannot be loaded are skipped rather than failing the request.
                var secondaryPlan = await _secondaryPlanRepository.Get(batchPlan.PlanOfferingId);
                if (secondaryPlan == null)
                    continue;

                // Filter by payment type if specified on the batch
                if (batch.PaymentType.HasValue && batch.PaymentType != secondaryPlan.PaymentType)
                    continue;

                // Same fallback as the Acquisition path: a 0 percentage on the row means the batch
                // default. The value is not truncated to int here.
                var discount = batchPlan.DiscountPercentage > 0
                    ? batchPlan.DiscountPercentage
                    : batch.DefaultDiscountPercentage;

                var promoOffer = BuildPlanDetailsView(secondaryPlan, request.Code, discount, language);
                promoOffers.Add(promoOffer);
            }

            // Reached when every row was skipped for a missing plan or a payment type mismatch.
            if (!promoOffers.Any())
                throw new KSAException(KSAExceptionCode.Plan.PlanNotFound);

            var log = await _offersPromoLogRepository.GetPromoLog(clientId, request.PhoneNumber, request.Code);
            // After a Redeemed->Added reset in ApplyBatchCode the row is Added, so no second row
            // is made. A Used or Cancelled row leads to a new one.
            if (log == null || (log.Status != OfferPromoStatus.Redeemed && log.Status != OfferPromoStatus.Added))
            {
                // The stored percentage is the batch default and the offer ids come from the first
                // secondary row only, even when several rows with different values were listed.
                await _offersPromoLogRepository.Add(new OffersPromoLog
                {
                    AddedDate = DateTime.UtcNow,
                    ModifiedDate = DateTime.UtcNow,
                    ClientId = clientId,
                    ClientMsisdn = request.PhoneNumber,
                    PromoCode = request.Code,
                    Price = 0,
                    DiscountPercentage = batch.DefaultDiscountPercentage,
                    SecondaryOfferingId = null,
                    PrimaryOfferingId = null,
                    ToBeDeletedSecondaryOfferId = secondaryBatchPlans.FirstOrDefault()?.ToBeDeletedSecondaryOfferId,
                    DiscountedOfferId = secondaryBatchPlans.FirstOrDefault()?.DiscountedOfferId,
                    Validity = batch.DiscountValidityMonths,
                    Status = OfferPromoStatus.Added
                });
            }

            // Sorting uses the discounted Price, so the cheapest offer after discount comes first.
            return new PromoCodeOfferResultDTO
            {
                IsPromoCode = true,
                PromoOfferInfo = promoOffers.OrderBy(prop => prop.Price).ToList()
            };
        }

        /// <summary>
        /// Pool counterpart of ApplyBatchCodeForPromo with the same skip, log and sort rules. Here
        /// a per-plan percentage of 0 falls back to the pool default, while the Acquisition pool
        /// path falls back only when no discount is found.
        /// </summary>
        private async Task<PromoCodeOfferResultDTO> ApplyPoolCodeForPromo(PromoCodePool pool, ApplyPromoCodeRequest request, int clientId, ServiceLanguage language)
        {
            // Get ALL secondary plan discounts for this pool
            var poolPlans = await _poolPlanRepository.GetByPoolId(pool.Id);
            var secondaryPoolPlans = poolPlans.Where(pp => pp.PlanType == PromoCodePlanType.Secondary).ToList();

            // A pool without secondary rows reports PoolNotFound for the Offers flow.
            if (!secondaryPoolPlans.Any())
                throw new KSAException(KSAExceptionCode.PromoCode.PoolNotFound);

            var promoOffers = new List<PromoOfferInfoDTO>();

            foreach (var poolPlan in secondaryPoolPlans)
            {
                var secondaryPlan = await _secondaryPlanRepository.Get(poolPlan.OfferingId);
                if (secondaryPlan == null)
                    continue;

                // Filter by payment type if specified on the pool
                if (pool.PaymentType.HasValue && pool.PaymentType != secondaryPlan.PaymentType)
                    continue;

                var discount = poolPlan.DiscountPercentage > 0
                    ? poolPlan.DiscountPercentage
                    : pool.DefaultDiscountPercentage;

                var promoOffer = BuildPlanDetailsView(secondaryPlan, request.Code, discount, language);
                promoOffers.Add(promoOffer);
            }

            if (!promoOffers.Any())
                throw new KSAException(KSAExceptionCode.Plan.PlanNotFound);

            var log = await _offersPromoLogRepository.GetPromoLog(clientId, request.PhoneNumber, request.Code);
            // The usage count is not changed here; RedeemPromo increments it when this Added row
            // is redeemed.
            if (log == null || (log.Status != OfferPromoStatus.Redeemed && log.Status != OfferPromoStatus.Added))
            {
                await _offersPromoLogRepository.Add(new OffersPromoLog
                {
                    AddedDate = DateTime.UtcNow,
                    ModifiedDate = DateTime.UtcNow,
                    ClientId = clientId,
                    ClientMsisdn = request.PhoneNumber,
                    PromoCode = request.Code,
                    Price = 0,
                    DiscountPercentage = pool.DefaultDiscountPercentage,
                    SecondaryOfferingId = null,
                    PrimaryOfferingId = null,
                    ToBeDeletedSecondaryOfferId = secondaryPoolPlans.FirstOrDefault()?.ToBeDeletedSecondaryOfferId,
                    DiscountedOfferId = secondaryPoolPlans.FirstOrDefault()?.DiscountedOfferId,
                    Validity = pool.DiscountValidityMonths,
                    Status = OfferPromoStatus.Added
                });
            }

            return new PromoCodeOfferResultDTO
            {
                IsPromoCode = true,
                PromoOfferInfo = promoOffers.OrderBy(prop => prop.Price).ToList()
            };
        }

        /// <summary>
        /// Maps a secondary plan to a display offer in one language. OriginalPrice and the
        /// discounted Price come from ApplyDiscount with the untruncated percentage, and the text
        /// fields come from the language-specific plan columns.
        /// </summary>
        private PromoOfferInfoDTO BuildPlanDetailsView(SecondaryPlan plan, string promoCode, decimal discountPercentage, ServiceLanguage language)
        {
            var promoOffer = new PromoOfferInfoDTO
            {
                PromoCode = promoCode,
                PlanId = plan.Id,
                OfferingId = plan.OfferingId,
                BaseOfferingId = plan.OfferingId,
                PlanType = (byte)TorroRex.Entities.Enums.Plan.PlanType.Secondary,
                OriginalPrice = plan.Price,
                Price = plan.Price.ApplyDiscount(discountPercentage)
            };

            // Any language other than English gets the Arabic fields and text.
            if (language == ServiceLanguage.English)
            {
                promoOffer.Title = plan.DisplayNameEN;
                // The "0.##" format drops trailing zeros, so 20.00 prints as "20" and 12.50 as
                // "12.5".
                promoOffer.Description = $"Enjoy {discountPercentage:0.##}% discount on {plan.DisplayNameEN}";
                promoOffer.Validity = $"{plan.ValidityPeriod} {plan.ValidityPeriodType?.GetDescriptionDTO()?.English}";

                // Empty benefit columns are dropped before joining, so a plan with only data and
                // SMS text yields two comma-separated items.
                var benefits = new List<string>
                {
                    plan.DataAllEN,
                    plan.DataSocialEN,
                    plan.VoiceOnNetEN,
                    plan.SMSAmountEN,
                    plan.GigaCoinsEN,
                    plan.VoiceInternationalEN
                }.Where(s => !string.IsNullOrEmpty(s));

                promoOffer.Benefits = string.Join(", ", benefits);
            }
            else
            {
                promoOffer.Title = plan.DisplayNameAR;
                promoOffer.Description = $"استمتع بخصم {discountPercentage:0.##}% على {plan.DisplayNameAR}";
                promoOffer.Validity = $"{plan.ValidityPeriod} {plan.ValidityPeriodType?.GetDescriptionDTO()?.Arabic}";

                var benefits = new List<string>
                {
                    plan.DataAllAR,
                    plan.DataSocialAR,
                    plan.VoiceOnNetAR,
                    plan.SMSAmountAR,
                    plan.GigaCoinsAR,
                    plan.VoiceInternationalAR
                }.Where(s => !string.IsNullOrEmpty(s));

                promoOffer.Benefits = string.Join(", ", benefits);
            }

            return promoOffer;
        }

        #endregion

        #region Mapping

        /// <summary>
        /// A null planDiscounts gives an empty list rather than null in PlanDiscounts.
        /// </summary>
        private PromoCodeBatchDTO MapToDTO(PromoCodeBatch batch, IEnumerable<PromoCodeBatchPlan> planDiscounts = null)
        {
            var dto = new PromoCodeBatchDTO
            {
                Id = batch.Id,
                BatchName = batch.BatchName,
                Prefix = batch.Prefix,
                UsageContext = batch.UsageContext.ToString(),
                CreationDate = batch.CreationDate,
                ExpiryDate = batch.ExpiryDate,
                TotalCodesCount = batch.TotalCodesCount,
                DefaultDiscountPercentage = batch.DefaultDiscountPercentage,
                PaymentType = batch.PaymentType?.ToString(),
                IsActive = batch.IsActive,
                CreatedBy = batch.CreatedBy,
                PlanDiscounts = planDiscounts?.Select(MapToPlanDTO).ToList() ?? new List<PromoCodeBatchPlanDTO>()
            };
            return dto;
        }

        /// <summary>
        /// Only id, batch, offering, type, discount and active flag are exposed; the offer ids used
        /// by the Offers flow are not included in this DTO.
        /// </summary>
        private PromoCodeBatchPlanDTO MapToPlanDTO(PromoCodeBatchPlan batchPlan)
        {
            return new PromoCodeBatchPlanDTO
            {
                Id = batchPlan.Id,
                BatchId = batchPlan.BatchId,
                OfferingId = batchPlan.PlanOfferingId,
                PlanType = batchPlan.PlanType.ToString(),
                DiscountPercentage = batchPlan.DiscountPercentage,
                IsActive = batchPlan.IsActive
            };
        }

        private PromoCodePoolDTO MapToPoolDTO(PromoCodePool pool, IEnumerable<PromoCodePoolPlan> planRestrictions = null)
        {
            // RemainingUsageCount is clamped at zero. A pool whose MaxUsageCount was lowered to 50
            // by UpdatePool while CurrentUsageCount is 53 shows 0 rather than -3.
            var dto = new PromoCodePoolDTO
            {
                Id = pool.Id,
                PoolName = pool.PoolName,
                Code = pool.Code,
                UsageContext = pool.UsageContext.ToString(),
                MaxUsageCount = pool.MaxUsageCount,
                CurrentUsageCount = pool.CurrentUsageCount,
                RemainingUsageCount = Math.Max(0, pool.MaxUsageCount - pool.CurrentUsageCount),
                DefaultDiscountPercentage = pool.DefaultDiscountPercentage,
                ValidPackagePrefix = pool.ValidPackagePrefix,
                PaymentType = pool.PaymentType?.ToString(),
                CreationDate = pool.CreationDate,
                ExpiryDate = pool.ExpiryDate,
                IsActive = pool.IsActive,
                CreatedBy = pool.CreatedBy,
                PlanRestrictions = planRestrictions?.Select(MapToPoolPlanDTO).ToList() ?? new List<PromoCodePoolPlanDTO>()
            };
            return dto;
        }

        private PromoCodePoolPlanDTO MapToPoolPlanDTO(PromoCodePoolPlan poolPlan)
        {
            return new PromoCodePoolPlanDTO
            {
                Id = poolPlan.Id,
                PoolId = poolPlan.PoolId,
                OfferingId = poolPlan.OfferingId,
                DiscountedOfferId = poolPlan.DiscountedOfferId,
                ToBeDeletedSecondaryOfferId = poolPlan.ToBeDeletedSecondaryOfferId,
                PlanType = poolPlan.PlanType.ToString(),
                DiscountPercentage = poolPlan.DiscountPercentage,
                IsActive = poolPlan.IsActive
            };
        }

        #endregion

        #region PromoCode Pool Management

        /// <summary>
        /// Validates a new shared code and its limits, stores the pool with a usage count of 0,
        /// then adds any plan rows and returns the pool through GetPool.
        /// </summary>
        public async Task<PromoCodePoolDTO> CreatePool(CreatePoolRequest request, string createdBy)
        {
            // Validate pool code uniqueness
            if (await _poolRepository.CodeExists(request.Code))
                throw new KSAException(KSAExceptionCode.PromoCode.PoolCodeAlreadyExists);

            // Ensure code also doesn't exist in batch codes
            if (await _promoCodeRepository.CodeExists(request.Code))
                throw new KSAException(KSAExceptionCode.PromoCode.PoolCodeAlreadyExists);

            // Validate max usage count
            if (request.MaxUsageCount <= 0)
                throw new KSAException(KSAExceptionCode.PromoCode.InvalidMaxUsageCount);

            // Validate usage context
            if (request.UsageContext < PromoCodeUsageContext.Acquisition || request.UsageContext > PromoCodeUsageContext.Both)
                throw new KSAException(KSAExceptionCode.PromoCode.InvalidUsageContext);

            // Validate default discount percentage
            if (request.DefaultDiscountPercentage <= 0 || request.DefaultDiscountPercentage > 100)
                throw new KSAException(KSAExceptionCode.PromoCode.InvalidDefaultDiscount);

            // Validate expiry date
            if (request.ExpiryMonths <= DateTime.UtcNow)
                throw new KSAException(KSAExceptionCode.PromoCode.InvalidExpiryDate);

            // Unlike CreateBatch, CreationDate is the current UTC time, and ValidPackagePrefix is
            // stored on the pool.
            var pool = new PromoCodePool
            {
                PoolName = request.PoolName,
                Code = request.Code,
                UsageContext = request.UsageContext,
                MaxUsageCount = request.MaxUsageCount,
                CurrentUsageCount = 0,
                DefaultDiscountPercentage = request.DefaultDiscountPercentage,
                DiscountValidityMonths = request.DiscountValidityMonths,
                ValidPackagePrefix = request.ValidPackagePrefix,
                PaymentType = request.PaymentType,
                CreationDate = DateTime.UtcNow,
                ExpiryDate = request.ExpiryMonths,
                IsActive = true,
                CreatedBy = createdBy
            };

            var createdPool = await _poolRepository.Add(pool);

            // Add plan restrictions if provided
            if (request.PlanRestrictions != null && request.PlanRestrictions.Any())
            {
                // Restriction rows are added one by one, without the upsert or plan-existence
                // checks used by AddPoolPlan.
                foreach (var pr in request.PlanRestrictions)
                {
                    await _poolPlanRepository.Add(new PromoCodePoolPlan
                    {
                        PoolId = createdPool.Id,
                        OfferingId = pr.OfferingId,
                        DiscountedOfferId = pr.DiscountedOfferId,
                        ToBeDeletedSecondaryOfferId = pr.ToBeDeletedSecondaryOfferId,
                        PlanType = pr.PlanType,
                        DiscountPercentage = pr.DiscountPercentage,
                        IsActive = true
                    });
                }
            }

            return await GetPool(createdPool.Id);
        }

        /// <summary>
        /// Throws PoolNotFound for an unknown id and attaches every row GetByPoolId returns.
        /// </summary>
        public async Task<PromoCodePoolDTO> GetPool(int poolId)
        {
            var pool = await _poolRepository.GetById(poolId);
            if (pool == null)
                throw new KSAException(KSAExceptionCode.PromoCode.PoolNotFound);

            var planRestrictions = await _poolPlanRepository.GetByPoolId(poolId);
            return MapToPoolDTO(pool, planRestrictions);
        }

        /// <summary>
        /// One plan-row query per pool, as in GetAllBatches.
        /// </summary>
        public async Task<IEnumerable<PromoCodePoolDTO>> GetAllPools()
        {
            var pools = await _poolRepository.GetAll();
            var result = new List<PromoCodePoolDTO>();

            foreach (var pool in pools)
            {
                var planRestrictions = await _poolPlanRepository.GetByPoolId(pool.Id);
                result.Add(MapToPoolDTO(pool, planRestrictions));
            }

            return result;
        }

        public async Task<IEnumerable<PromoCodePoolDTO>> GetActivePools()
        {
            var pools = await _poolRepository.GetActivePools();
            var result = new List<PromoCodePoolDTO>();

            foreach (var pool in pools)
            {
                var planRestrictions = await _poolPlanRepository.GetByPoolId(pool.Id);
                result.Add(MapToPoolDTO(pool, planRestrictions));
            }

            return result;
        }

        /// <summary>
        /// Partial update: only the fields given in the request change. Lowering MaxUsageCount to
        /// or below CurrentUsageCount makes ApplyPoolCode and ValidateCode refuse the code at once.
        /// </summary>
        public async Task UpdatePool(int poolId,UpdatePoolRequest request)
        {
            var pool = await _poolRepository.GetById(poolId);
            if (pool == null)
                throw new KSAException(KSAExceptionCode.PromoCode.PoolNotFound);

            if (request.IsActive.HasValue)
                pool.IsActive = request.IsActive.Value;

            if (request.MaxUsageCount.HasValue)
                pool.MaxUsageCount = request.MaxUsageCount.Value;

            await _poolRepository.Update(pool);
        }

        /// <summary>
        /// Sends the customer a discount-activation SMS for an Activated acquisition row. Every
        /// exit is logged rather than thrown, including send failures, so callers never see an
        /// error from here.
        /// </summary>
        public async Task SendPromoCodeActivationSms(int orderId, string promoCode)
        {
            try
            {
                // When sending is disabled in settings, nothing is read from storage.
                if (!Settings.General.SMSSendingEnable)
                {
                    Logger.LogInformation("[PromoCodeSms] SMS sending is disabled, skipping | OrderId={OrderId} | Code={Code}", orderId, promoCode);
                    return;
                }

                // The row for this order and code must be Activated, so MarkAsActivated has to run
                // first.
                var log = await _acquisitionLogRepository.GetPromoLogByOrderAndPromo(orderId, promoCode);
                if (log == null || log.Status != AcquisitionPromoCodeStatus.Activated)
                {
                    Logger.LogWarning("[PromoCodeSms] No activated log found | OrderId={OrderId} | Code={Code}", orderId, promoCode);
                    return;
                }

                var client = await _clientRepository.Find(log.ClientId);
                if (client == null)
                {
                    Logger.LogWarning("[PromoCodeSms] Client not found | ClientId={ClientId} | Code={Code}", log.ClientId, promoCode);
                    return;
                }

                // If the plan lookup with the flag true finds nothing, it is retried with the flag
                // false. If both miss, the raw OfferId is used as the plan name.
                var plan = await _primaryPlanRepository.GetByOfferingId(log.OfferId, true);
                if (plan == null)
                {
                    plan = await _primaryPlanRepository.GetByOfferingId(log.OfferId, false);
                }

                var isArabic = client.Language == ServiceLanguage.Arabic;
                // The percentage is rebuilt from stored amounts. Price 200 with DiscountAmount 50
                // gives 25, and a price of 0 gives 0 to avoid dividing by zero.
                var discountPercentage = log.Price > 0 ? Math.Round((log.DiscountAmount / log.Price) * 100, 0) : 0;
                var planName = plan != null
                    ? (isArabic ? plan.DisplayNameAR : plan.DisplayNameEN)
                    : log.OfferId;

                // The discount end date is the row's AddedDate plus DiscountValidityMonths,
                // formatted day/month/year. A validity of 3 months ends three calendar months
                // after that row was added.
                var discountExpiryDate = log.AddedDate.AddMonths(log.DiscountValidityMonths).ToString("dd/MM/yyyy");

                // The client's stored language picks the Arabic or English template. Both include
                // the code, the rounded percentage, the plan name and the end date.
                var smsMessage = isArabic
                    ? $"عميلنا العزيز،\nتم استخدام الكود {log.PromoCode} بنجاح، وتم تفعيل خصم {discountPercentage}% على باقة ({planName})\nالخصم ساري لتاريخ {discountExpiryDate}\nاستمتع بتجربة أقوى مع نوفا موبايل! 🚀🔥"
                    : $"Dear customer,\nYour promo code {log.PromoCode} has been successfully applied. A {discountPercentage}% discount is now active on your ({planName}), valid till {discountExpiryDate}.\nEnjoy the boost with Red Bull Mobile! 🚀🔥";

                // The number is converted with ToSaudiNationalNumber before sending, while the
                // logs keep the stored form.
                await _smsService.Send(log.Msisdn.ToSaudiNationalNumber(), smsMessage);

                Logger.LogInformation("[PromoCodeSms] SMS sent successfully | Code={Code} | Msisdn={Msisdn} | ClientId={ClientId} | Language={Language}",
                    log.PromoCode, log.Msisdn, log.ClientId, isArabic ? "AR" : "EN");
            }
            catch (Exception ex)
            {
                // Catches everything in this method, so a failed SMS never affects the activation
                // it follows.
                Logger.LogError(ex, "[PromoCodeSms] Failed to send SMS | OrderId={OrderId} | Code={Code}", orderId, promoCode);
            }
        }

        #endregion

        #region Pool Plan Restrictions

        /// <summary>
        /// Pool counterpart of AddPlanDiscount without the cached-plan check. The pool must exist,
        /// and a row for the same pool, offering and plan type is updated and reactivated instead
        /// of duplicated.
        /// </summary>
        public async Task<PromoCodePoolPlanDTO> AddPoolPlan(AddPoolPlanRequest request)
        {
            var pool = await _poolRepository.GetById(request.PoolId);
            if (pool == null)
                throw new KSAException(KSAExceptionCode.PromoCode.PoolNotFound);

            var existingPlan = await _poolPlanRepository.GetByPoolAndPlan(request.PoolId, request.OfferingId, request.PlanType);
            if (existingPlan != null)
            {
                existingPlan.DiscountPercentage = request.DiscountPercentage;
                existingPlan.OfferingId = request.OfferingId;
                existingPlan.DiscountedOfferId = request.DiscountedOfferId;
                existingPlan.ToBeDeletedSecondaryOfferId = request.ToBeDeletedSecondaryOfferId;
                existingPlan.IsActive = true;
                await _poolPlanRepository.Update(existingPlan);
                return MapToPoolPlanDTO(existingPlan);
            }

            var poolPlan = new PromoCodePoolPlan
            {
                PoolId = request.PoolId,
                OfferingId = request.OfferingId,
                DiscountedOfferId = request.DiscountedOfferId,
                ToBeDeletedSecondaryOfferId = request.ToBeDeletedSecondaryOfferId,
                PlanType = request.PlanType,
                DiscountPercentage = request.DiscountPercentage,
                IsActive = true
            };

            var createdPoolPlan = await _poolPlanRepository.Add(poolPlan);
            return MapToPoolPlanDTO(createdPoolPlan);
        }

        /// <summary>
        /// Bulk version of AddPoolPlan. All pool ids are checked first, existing rows are updated
        /// as found, and new rows are inserted together at the end, with updated rows listed before
        /// inserted ones.
        /// </summary>
        public async Task<IEnumerable<PromoCodePoolPlanDTO>> AddPoolPlans(List<AddPoolPlanRequest> requests)
        {
            if (requests == null || !requests.Any())
                return Enumerable.Empty<PromoCodePoolPlanDTO>();

            var poolIds = requests.Select(r => r.PoolId).Distinct();
            foreach (var poolId in poolIds)
            {
                var pool = await _poolRepository.GetById(poolId);
                if (pool == null)
                    throw new KSAException(KSAExceptionCode.PromoCode.PoolNotFound);
            }

            var results = new List<PromoCodePoolPlanDTO>();
            var toInsert = new List<PromoCodePoolPlan>();

            foreach (var poolId in poolIds)
            {
                // Existing rows are read once per pool, and matching uses offering id and plan
                // type together.
                var existingPlans = await _poolPlanRepository.GetByPoolId(poolId);

                var poolRequests = requests.Where(r => r.PoolId == poolId);
                foreach (var request in poolRequests)
                {
                    var existingPlan = existingPlans
                        .FirstOrDefault(p => p.OfferingId == request.OfferingId && p.PlanType == request.PlanType);

                    if (existingPlan != null)
                    {
                        existingPlan.DiscountPercentage = request.DiscountPercentage;
                        existingPlan.OfferingId = request.OfferingId;
                        existingPlan.DiscountedOfferId = request.DiscountedOfferId;
                        existingPlan.ToBeDeletedSecondaryOfferId = request.ToBeDeletedSecondaryOfferId;
                        existingPlan.IsActive = true;
                        await _poolPlanRepository.Update(existingPlan);
                        results.Add(MapToPoolPlanDTO(existingPlan));
                    }
                    else
                    {
                        var poolPlan = new PromoCodePoolPlan
                        {
                            PoolId = request.PoolId,
                            OfferingId = request.OfferingId,
                            DiscountedOfferId = request.DiscountedOfferId,
                            ToBeDeletedSecondaryOfferId = request.ToBeDeletedSecondaryOfferId,
                            PlanType = request.PlanType,
                            DiscountPercentage = request.DiscountPercentage,
                            IsActive = true
                        };
                        toInsert.Add(poolPlan);
                    }
                }
            }

            if (toInsert.Any())
            {
                // New rows for all pools go through a single AddMany. Updates made earlier in the
                // loop are not undone by this method if the insert fails.
                await _poolPlanRepository.AddMany(toInsert);
                results.AddRange(toInsert.Select(MapToPoolPlanDTO));
            }

            return results;
        }

        /// <summary>
        /// Returns the repository's rows for the pool without checking that the pool exists.
        /// </summary>
        public async Task<IEnumerable<PromoCodePoolPlanDTO>> GetPoolPlans(int poolId)
        {
            var plans = await _poolPlanRepository.GetByPoolId(poolId);
            return plans.Select(MapToPoolPlanDTO);
        }

        /// <summary>
        /// Soft delete that ignores unknown ids. The row stays stored with IsActive false and can
        /// be revived by AddPoolPlan.
        /// </summary>
        public async Task RemovePoolPlan(int poolPlanId)
        {
            var plan = await _poolPlanRepository.Find(poolPlanId);
            if (plan != null)
            {
                plan.IsActive = false;
                await _poolPlanRepository.Update(plan);
            }
        }

        /// <summary>
        /// Unlike UpdatePlanDiscountStatus for batches, an unknown pool plan id throws
        /// PoolPlanNotFound here.
        /// </summary>
        public async Task UpdatePoolPlanStatus(int poolPlanId, bool isActive)
        {
            var plan = await _poolPlanRepository.Find(poolPlanId);
            if (plan == null)
                throw new KSAException(KSAExceptionCode.PromoCode.PoolPlanNotFound);
            plan.IsActive = isActive;
            await _poolPlanRepository.Update(plan);
        }

        #endregion
    }
}

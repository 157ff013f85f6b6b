/*
 * Manages secondary (add-on and roaming) plans. Plans are stored from an offering lookup, listed
 * for admin and mobile clients, imported from a spreadsheet, refreshed from the offering service
 * and priced for a client's balance and retention offers. Create and Update first validate the
 * offering through `_offeringHuaweiService`, then write the plan and its tag rows inside a
 * serializable `TransactionSession` unit of work. Mobile listings match the caller's primary plan
 * to a set of allowed plan types, filter stored plans by status and expiry, and map each one
 * through AddSecondaryPlan. Several reads share memory-cache entries, and Update and Delete evict
 * the full secondary-plan list after writing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using ClosedXML.Excel;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TorroRex.Common;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.PlanModels;
using TorroRex.Entities.API.Models.PlanModels.Base;
using TorroRex.Entities.API.Models.PlanModels.Categories;
using TorroRex.Entities.API.Models.PlanModels.Mobile;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Enums.Plan;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    /// <summary>
    ///     Secondary Plan Service
    /// </summary>
    public class SecondaryPlanService : BaseService, ISecondaryPlanService
    {
        #region Constructors & Properties

        /// <summary>
        /// Cache key parts and keys. CLIENT_NAME and ALL_SP_PATHS are joined with the language and
        /// the data flag to build the guest-list keys. ONBOARDING_DATAPLAN_CACHE_KEY holds the
        /// unfiltered Data plans, and CATEGORIES_SECONDARY_PLANS_KEY holds every plan category.
        /// </summary>
        protected const string
            CLIENT_NAME = "Plan",
            ALL_SP_PATHS = "AllSecondaryPlans",
            ONBOARDING_DATAPLAN_CACHE_KEY = "OnboardingDataPlan", 
            CATEGORIES_SECONDARY_PLANS_KEY = "Categories:secondary-plans-category",
            QUERY_SUPPLEMNTARY_OFFERINGS_KEY = "Plans:offering-all";

        /// <summary>
        /// Key for the cached list of all primary plans, filled by GetCachedPrimaryPlans and used
        /// to find a number's primary plan from its purchased offering id.
        /// </summary>
        const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";
        /// <summary>
        /// Key for the cached list of all secondary plans. GetCachedSecondaryPlans fills it, and
        /// Update and Delete remove it so the next read reloads from the repository.
        /// </summary>
        protected const string SECONDARYPLAN_CACHE_KEY = "secondaryPlanCacheKey"; 
        /// <summary>
        /// Used directly, outside any unit of work, for reads and for the plan save in Update;
        /// transactional inserts in Create go through uow.SecondaryPlanRepository instead.
        /// </summary>
        private readonly ISecondaryPlanRepository _planRepository;
        private readonly IGlobalSettingsService _settingsService;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly IPlanCategoryRepository _planCategoryRepository;
        private readonly IPlanCategoryTagRepository _planCategoryTagRepository;
        private readonly IRoamingTariffRepository _tariffRepository;
        private readonly IAttachmentRepository _attachmentRepository;
        private readonly IAttachmentService _attachmentService;
        private readonly IClientRepository _clientRepository;
        private readonly IClientService _clientService;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        protected readonly IPlanTagRepository _planTagRepository;
        private readonly IAccountHuaweiService _accountHuaweiService;
        private readonly IPromotionRepository _promoRepository;
        private readonly IPromoOffersService _promoOffersService;
        private readonly ISegmentRetentionOfferRepository _segmentRetentionOfferRepository;
        private readonly IRetentionOfferSubscriptionRepository _retentionOfferSubscriptionRepository;
        private readonly IAdjustService _adjustService;

        /// <summary>
        /// Every dependency is resolved from the service provider through extension getters,
        /// including the two retention repositories that are also passed as parameters. The memory
        /// cache goes to the base class, whose _memoryCache and _logger members this class uses
        /// throughout.
        /// </summary>
        public SecondaryPlanService(IServiceProvider services, IMemoryCache memoryCache, ISegmentRetentionOfferRepository segmentRetentionOfferRepository, IRetentionOfferSubscriptionRepository retentionOfferSubscriptionRepository) : base(services, memoryCache)
        {
            _planRepository = services.GetSecondaryPlanRepository();
            _settingsService = services.GetGlobalSettingsService();
            _offeringHuaweiService = services.GetOfferingHuaweiService();
            _planCategoryRepository = services.GetPlanCategoryRepository();
            _planCategoryTagRepository = services.GetPlanCategoryTagRepository();
            _tariffRepository = services.GetRoamingTariffRepository();
            _attachmentRepository = services.GetAttachmentRepository();
            _clientRepository = services.GetClientRepository();
            _clientService = services.GetClientService();
            _primaryPlanRepository = services.GetPrimaryPlanRepository();
            _attachmentService = services.GetAttachmentService();
            _planTagRepository = services.GetPlanTagRepository();
            _accountHuaweiService = services.GetAccountHuaweiService();
            _promoRepository = services.GetPromotionRepository();
            _promoOffersService = services.GetPromoOffersService();
            _segmentRetentionOfferRepository = services.GetSegmentRetentionOfferRepository();
            _retentionOfferSubscriptionRepository = services.GetRetentionOfferSubscriptionRepository();
            _adjustService = services.GetAdjustService();
        }

        #endregion

        #region Create

        /// <summary>
        ///     Create with Validation
        /// </summary>
        /// <param name="plan"></param>
        /// <returns></returns>
        public async Task<SecondaryPlanDTO> Create(CreateSecondaryPlanRequest plan)
        {
            // ValidatePlan only rejects a null request. ValidateOffering then fetches the offering
            // and throws when none is returned, so nothing is written for an unknown offering id,
            // and the returned offering supplies the name, status, expiry and cost stored below.
            await ValidatePlan(plan);
            var offering = await ValidateOffering(plan.OfferingId);

            //Get attachments associated with plan
            var englishAttachment = plan.ImageIdEN.HasValue && plan.ImageIdEN > 0
                ? await _attachmentRepository.GetAttachment(plan.ImageIdEN)
                : null;
            // An image id that is null, zero or negative skips the lookup and leaves the
            // attachment null. The plan's image URL then stays null and no attachment is re-linked
            // after the insert.
            var arabicAttachment = plan.ImageIdAR.HasValue && plan.ImageIdAR > 0
                ? await _attachmentRepository.GetAttachment(plan.ImageIdAR)
                : null;

            // The settings dictionary supplies the ConversionRate entry that ConvertHuaweiPrice
            // uses to turn the offering's OneTimeCost into the stored Price.
            var settings = await _settingsService.GetSettings();
            // True only for a non-null, non-empty tag list. It gates both the tag inserts inside
            // the transaction and the tag read after commit.
            var hasTags = plan.PlanTagIdList != null && plan.PlanTagIdList.Any();

            //Start Transaction (Session)
            using var transactionSession = new TransactionSession(_services);
            var uow = transactionSession.UnitOfWork;
            // Begin must come before any uow repository call. The plan insert and the tag inserts
            // share this serializable transaction, so an exception from either is rolled back by
            // the catch below.
            uow.Begin(IsolationLevel.Serializable);
            try
            {
                var repo = uow.SecondaryPlanRepository;
                // Add returns the stored entity with its new Id, which the attachment links and
                // tag rows need. Price, status, expiry and IsActive come from the offering, not
                // the request. ActivationStartDate is set to now only when the request's IsActive
                // is true. For example, a request with IsActive false for an Active offering
                // stores IsActive true and a null ActivationStartDate.
                var dbPlan = await repo.Add(new SecondaryPlan()
                {
                    OfferingName = offering.OfferingName,
                    OfferingId = plan.OfferingId,
                    PlanType = plan.PlanType,
                    Price = offering.OneTimeCost.ConvertHuaweiPrice(settings[SettingsType.ConversionRate]),
                    OfferingStatus = offering.OfferingStatus,
                    ExpirationDate = offering.ExpirationDate,
                    IsActive = offering.OfferingStatus == OfferingStatus.Active,
                    IsNew = plan.IsNew,
                    NewEndDate = plan.NewEndDate,
                    ActivationStartDate = !plan.IsActive ? null : DateTime.UtcNow,
                    MainBenefitEN = plan.MainBenefitEN,
                    MainBenefitAR = plan.MainBenefitAR,
                    AdditionalBenefitEN = plan.AdditionalBenefitEN,
                    AdditionalBenefitAR = plan.AdditionalBenefitAR,
                    Comment1EN = plan.Comment1EN,
                    Comment2EN = plan.Comment2EN,
                    Comment1AR = plan.Comment1AR,
                    Comment2AR = plan.Comment2AR,
                    AddedBy = plan.UserId,
                    AddedDate = DateTime.UtcNow,
                    ValidityPeriod = plan.ValidityPeriod,
                    ValidityPeriodType = plan.ValidityPeriodType,
                    ImageIdEN = plan?.ImageIdEN,
                    ImageIdAR = plan?.ImageIdAR,
                    ImageUrlEN = englishAttachment?.FileUrl,
                    ImageUrlAR = arabicAttachment?.FileUrl,
                    CountryId = plan.CountryId,
                    OperatorId = plan.OperatorId,
                    DataAllEN = plan.DataAllEN,
                    DataAllAR = plan.DataAllAR,
                    DataSocialEN = plan.DataSocialEN,
                    DataSocialAR = plan.DataSocialAR,
                    VoiceOnNetEN = plan.VoiceOnNetEN,
                    VoiceOnNetAR = plan.VoiceOnNetAR,
                    VoiceOffNetEN = plan.VoiceOffNetEN,
                    VoiceOffNetAR = plan.VoiceOffNetAR,
                    SMSAmountEN = plan.SMSAmountEN,
                    SMSAmountAR = plan.SMSAmountAR,
                    GigaCoinsEN = plan.GigaCoinsEN,
                    GigaCoinsAR = plan.GigaCoinsAR,
                    VoiceInternationalEN = plan.VoiceInternationalEN,
                    VoiceInternationalAR = plan.VoiceInternationalAR,
                    PlanDetailsEN = plan.PlanDetailsEN,
                    PlanDetailsAR = plan.PlanDetailsAR,
                    TariffInformationAR = plan.TariffInformationAR,
                    TariffInformationEN = plan.TariffInformationEN,
                    RoamingCountriesAR = plan.RoamingCountriesAR,
                    RoamingCountriesEN = plan.RoamingCountriesEN,
                    AutoPaymentAR = plan.AutoPaymentAR,
                    AutoPaymentEN = plan.AutoPaymentEN,
                    ProductCardUrl = plan.ProductCardUrl,
                    MonthlyValidity = plan.MonthlyValidity,
                    DisplayNameAR = plan.DisplayNameAR,
                    DisplayNameEN = plan.DisplayNameEN,
                    ValidityPeriodTextAR = plan.ValidityPeriodTextAR,
                    ValidityPeriodTextEN = plan.ValidityPeriodTextEN,
                    HasDiscount = plan.HasDiscount,
                    OldPrice = plan.OldPrice,
                    WithRouter = plan.WithRouter,
                    RouterImageId = plan.RouterImageId,
                    RouterImageUrl = plan.RouterImageUrl,
                    RouterSpecification = plan.RouterSpecification,
                    PaymentType = plan.PaymentType,
                    IsGCCPlan = plan.IsGCCPlan,
                    OptInCode = plan.OptInCode
                });

                //Update Attachments with new plan Id
                if (englishAttachment != null)
                {
                    // Links each uploaded image to the new plan. These updates go through
                    // _attachmentRepository rather than the uow used for the plan and tag rows.
                    englishAttachment.SecondaryPlanId = dbPlan.Id;
                    await _attachmentRepository.Update(englishAttachment);
                }

                if (arabicAttachment != null)
                {
                    arabicAttachment.SecondaryPlanId = dbPlan.Id;
                    await _attachmentRepository.Update(arabicAttachment);
                }

                //Assign Plan tags
                if (hasTags)
                    foreach (var item in plan.PlanTagIdList)
                        await uow.AssignedSecondaryPlanRepository.Add(
                            new Entities.Database.AssignedSecondaryPlanTag()
                            {
                                PlanId = dbPlan.Id,
                                TagId = item
                            });

                // Commits before the tag read, so GetTagsByPlanId on the non-transactional
                // repository sees the committed assignment rows.
                uow.Commit();

                //Get tags to return result
                IEnumerable<SecondaryPlanGridView> tags = null;
                // Tags stay null when the request had no tags, and SecondaryPlanDTO receives that
                // null.
                if (hasTags)
                    tags = await _planRepository.GetTagsByPlanId(dbPlan.Id);

                return new SecondaryPlanDTO(dbPlan, tags);
            }
            catch (Exception)
            {
                // Rolls back everything written through the uow, then rethrows the original
                // exception to the caller; the using declaration disposes the session afterwards.
                uow.Rollback();
                throw;
            }
        }

        #endregion

        #region Update

        /// <summary>
        ///     Update with Validation
        /// </summary>
        /// <param name="plan"></param>
        /// <returns></returns>
        public async Task Update(UpdateSecondaryPlanRequest plan)
        {
            //Validate parmeters
            if (plan == null)
                throw new KSAException((KSAExceptionCode.General)10706);

            //Get plan
            var dbPlan = await _planRepository.Find(plan.Id);

            //Variables
            var offering = await ValidateOffering(dbPlan.OfferingId);
            // The offering above is validated from the stored dbPlan.OfferingId, not from the
            // request, so an update can never move a plan to another offering; these settings
            // provide the conversion rate for re-pricing from the current offering cost.
            var settings = await _settingsService.GetSettings();
            // Snapshot of the current tag assignments, read before the transaction; it is the
            // baseline for the diff that decides which assignment rows are deleted and which are
            // added.
            var assignedTags = await _planRepository.GetTagsByPlanId(dbPlan.Id);

            //Start Transaction (Session)
            using var transactionSession = new TransactionSession(_services);
            var uow = transactionSession.UnitOfWork;
            // Serializable isolation covers the attachment relinks and tag changes made through
            // the uow until Commit or Rollback.
            uow.Begin(IsolationLevel.Serializable);
            try
            {
                // Collects attachment updates issued through the uow so both language images are
                // awaited together before the plan fields are overwritten.
                var updateTasks = new List<Task>();

                // Runs only when the new Arabic image id is positive and differs from the stored
                // one. For example, stored 5 and requested 5 skips the branch, requested 0 keeps
                // the old image, and requested 7 detaches the current Arabic offer image and links
                // attachment 7.
                if (plan.ImageIdAR > 0 && plan.ImageIdAR != dbPlan.ImageIdAR)
                {
                    // Existence is checked outside the uow before anything is detached, so a
                    // missing id throws before any change. The attachment is then read again
                    // through the uow so the updated entity belongs to the transaction.
                    var checkAttachment = await _attachmentRepository.GetAttachment(plan.ImageIdAR);
                    if (checkAttachment == null)
                        throw new KSAException((KSAExceptionCode.General)10710);

                    // Clears the plan's existing Arabic offer-image links inside the same uow, so
                    // the plan is left with one current Arabic image.
                    await _attachmentService.DetachSecondaryPlanAttachments(dbPlan.Id, ServiceLanguage.Arabic,
                        AttachmentCategory.OfferImage, uow);

                    // A second null check, because the transactional read can differ from the
                    // earlier non-transactional one.
                    var arabicAttachment = await uow.AttachmentRepository.GetAttachment(plan.ImageIdAR);
                    if (arabicAttachment == null)
                        throw new KSAException((KSAExceptionCode.General)10710);

                    // The language is set explicitly on the attachment, so the link is tagged as
                    // Arabic whatever value it had when uploaded.
                    arabicAttachment.FileLanguage = ServiceLanguage.Arabic;
                    arabicAttachment.SecondaryPlanId = dbPlan.Id;

                    // The plan row takes its URL and id from the attachment, so its image fields
                    // match the file just linked.
                    dbPlan.ImageUrlAR = arabicAttachment.FileUrl;
                    dbPlan.ImageIdAR = arabicAttachment.Id;

                    updateTasks.Add(uow.AttachmentRepository.Update(arabicAttachment));
                }

                // Same flow as the Arabic branch, for the English offer image.
                if (plan.ImageIdEN > 0 && plan.ImageIdEN != dbPlan.ImageIdEN)
                {
                    var checkAttachment = await _attachmentRepository.GetAttachment(plan.ImageIdEN);
                    if (checkAttachment == null)
                        throw new KSAException((KSAExceptionCode.General)10710);

                    await _attachmentService.DetachSecondaryPlanAttachments(dbPlan.Id, ServiceLanguage.English,
                        AttachmentCategory.OfferImage, uow);

                    // Re-read through the uow, as in the Arabic branch, so the update joins the
                    // transaction.
                    var englishAttachment = await uow.AttachmentRepository.GetAttachment(plan.ImageIdEN);
                    if (englishAttachment == null)
                        throw new KSAException((KSAExceptionCode.General)10710);

                    englishAttachment.FileLanguage = ServiceLanguage.English;
                    englishAttachment.SecondaryPlanId = dbPlan.Id;

                    dbPlan.ImageUrlEN = englishAttachment.FileUrl;
                    dbPlan.ImageIdEN = englishAttachment.Id;

                    updateTasks.Add(uow.AttachmentRepository.Update(englishAttachment));
                }

                // Waits for the queued attachment updates; an exception from either reaches the
                // catch and rolls back.
                await Task.WhenAll(updateTasks);

                //Fill plan Data
                dbPlan.OfferingName = offering.OfferingName;
                dbPlan.PlanType = plan.PlanType;
                // The price is recomputed from the offering's current OneTimeCost on every update,
                // so it follows the offering rather than any request value.
                dbPlan.Price = offering.OneTimeCost.ConvertHuaweiPrice(settings[SettingsType.ConversionRate]);
                dbPlan.OfferingStatus = offering.OfferingStatus;
                dbPlan.ExpirationDate = offering.ExpirationDate;
                // Active state is derived from the offering status, not from the request's
                // IsActive flag.
                dbPlan.IsActive = offering.OfferingStatus == OfferingStatus.Active;
                dbPlan.IsNew = plan.IsNew;
                dbPlan.NewEndDate = plan.NewEndDate;
                // ActivationStartDate is reset to now on every update whose request IsActive is
                // true, and cleared to null otherwise.
                dbPlan.ActivationStartDate = !plan.IsActive ? null : DateTime.UtcNow;
                dbPlan.MainBenefitEN = plan.MainBenefitEN;
                dbPlan.MainBenefitAR = plan.MainBenefitAR;
                dbPlan.AdditionalBenefitEN = plan.AdditionalBenefitEN;
                dbPlan.AdditionalBenefitAR = plan.AdditionalBenefitAR;
                dbPlan.Comment1EN = plan.Comment1EN;
                dbPlan.Comment2EN = plan.Comment2EN;
                dbPlan.Comment1AR = plan.Comment1AR;
                dbPlan.Comment2AR = plan.Comment2AR;
                // Only the modification audit fields change; AddedBy and AddedDate set at creation
                // are left as they were.
                dbPlan.ModifiedBy = plan.UserId;
                dbPlan.ModifiedDate = DateTime.UtcNow;
                dbPlan.ValidityPeriod = plan.ValidityPeriod;
                dbPlan.ValidityPeriodType = plan.ValidityPeriodType;
                dbPlan.CountryId = plan.CountryId;
                dbPlan.OperatorId = plan.OperatorId;
                dbPlan.DataAllEN = plan.DataAllEN;
                dbPlan.DataAllAR = plan.DataAllAR;
                dbPlan.DataSocialEN = plan.DataSocialEN;
                dbPlan.DataSocialAR = plan.DataSocialAR;
                dbPlan.VoiceOnNetEN = plan.VoiceOnNetEN;
                dbPlan.VoiceOnNetAR = plan.VoiceOnNetAR;
                dbPlan.VoiceOffNetEN = plan.VoiceOffNetEN;
                dbPlan.VoiceOffNetAR = plan.VoiceOffNetAR;
                dbPlan.SMSAmountEN = plan.SMSAmountEN;
                dbPlan.SMSAmountAR = plan.SMSAmountAR;
                dbPlan.GigaCoinsEN = plan.GigaCoinsEN;
                dbPlan.GigaCoinsAR = plan.GigaCoinsAR;
                dbPlan.VoiceInternationalEN = plan.VoiceInternationalEN;
                dbPlan.VoiceInternationalAR = plan.VoiceInternationalAR;
                dbPlan.PlanDetailsAR = plan.PlanDetailsAR;
                dbPlan.PlanDetailsEN = plan.PlanDetailsEN;
                dbPlan.TariffInformationAR = plan.TariffInformationAR;
                dbPlan.TariffInformationEN = plan.TariffInformationEN;
                dbPlan.RoamingCountriesAR = plan.RoamingCountriesAR;
                dbPlan.RoamingCountriesEN = plan.RoamingCountriesEN;
                dbPlan.AutoPaymentAR = plan.AutoPaymentAR;
                dbPlan.AutoPaymentEN = plan.AutoPaymentEN;
                dbPlan.ProductCardUrl = plan.ProductCardUrl;
                dbPlan.OptInCode = plan.OptInCode;
                dbPlan.MonthlyValidity = plan?.MonthlyValidity;
                dbPlan.DisplayNameAR = plan.DisplayNameAR;
                dbPlan.DisplayNameEN = plan.DisplayNameEN;
                dbPlan.ValidityPeriodTextAR = plan.ValidityPeriodTextAR;
                dbPlan.ValidityPeriodTextEN = plan.ValidityPeriodTextEN;
                dbPlan.OldPrice = plan.OldPrice;
                dbPlan.HasDiscount = plan.HasDiscount;
                dbPlan.WithRouter = plan.WithRouter;
                dbPlan.RouterImageId = plan.RouterImageId;
                dbPlan.RouterImageUrl = plan.RouterImageUrl;
                dbPlan.RouterSpecification = plan.RouterSpecification;
                dbPlan.PaymentType = plan.PaymentType;
                dbPlan.IsGCCPlan = plan.IsGCCPlan;
                // The plan row is saved through _planRepository rather than
                // uow.SecondaryPlanRepository.
                await _planRepository.Update(dbPlan);

                //Assign Plan tags
                //Assigned tags that does not exist anymore on the updated list
                var removeTags = assignedTags.Select(x => x.PlanTagId).Except(plan.PlanTagIdList) ??
                                 new List<int>();
                //Adding tags with does not exist before
                var addTags = plan.PlanTagIdList.Except(assignedTags.Select(x => x.PlanTagId)) ??
                              new List<int>();

                //Removing tags from database
                foreach (var tagId in removeTags)
                {
                    // Both Except calls above need a non-null PlanTagIdList; Except throws
                    // ArgumentNullException on a null sequence, which lands in the catch and rolls
                    // back. Example: assigned {1,2,3} and requested {2,4} deletes the rows for 1
                    // and 3, adds 4 and leaves 2. The row to delete is found in the snapshot by
                    // tag id, and its AssignedSecondaryPlanTagId becomes the Id of the deleted
                    // entity.
                    var dbTag = assignedTags.FirstOrDefault(x => x.PlanTagId == tagId);
                    await uow.AssignedSecondaryPlanRepository.Delete(new Entities.Database.AssignedSecondaryPlanTag()
                    {
                        Id = dbTag.AssignedSecondaryPlanTagId,
                        TagId = tagId,
                        PlanId = plan.Id
                    });
                }

                //Adding new tags to database
                foreach (var item in addTags)
                    await uow.AssignedSecondaryPlanRepository.Add(new Entities.Database.AssignedSecondaryPlanTag()
                    {
                        PlanId = plan.Id,
                        TagId = item
                    });

                // Commits the image relinks and tag changes; the cache is evicted only after this
                // succeeds.
                uow.Commit();
            }
            catch (Exception)
            {
                //Handle Rollback
                uow.Rollback();
                // Rethrows after rollback, so the cache eviction below is skipped for a failed
                // update.
                throw;
            }

            //Handle Cache
            try
            {
                // Evicts only the full secondary-plan list. Guest-list, onboarding and category
                // entries use other keys and are not removed here. Any exception from Remove is
                // ignored so the completed update still returns normally.
                _memoryCache.Remove(SECONDARYPLAN_CACHE_KEY);
            }
            catch
            {
                //ignored
            }
        }

        #endregion

        #region Get

        /// <summary>
        ///     Get all plans paged
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public async Task<BaseListResponse<SecondaryPlanGridView>> GetAllPlans(SecondaryPlanParameters parameters, bool isRoaming,
            params PlanType[] planTypes)
        {
            // May throw for disallowed plan types, and fills parameters.PlanTypes with the
            // caller's defaults when it is null, before the paged query runs.
            VerifyPlanTypes(parameters, isRoaming, planTypes);

            return new BaseListResponse<SecondaryPlanGridView>(await _planRepository.GetAll(parameters));
        }

        /// <summary>
        /// Caller-supplied plan types must all fall within the allowed set: Roaming alone for
        /// roaming screens, or OnNet, OffNet, Cross and Data otherwise. For example, isRoaming
        /// false with [Data, Roaming] leaves Roaming outside the allowed set and throws. The
        /// parameters object is changed in place.
        /// </summary>
        private static void VerifyPlanTypes(SecondaryPlanParameters parameters, bool isRoaming, PlanType[] planTypes)
        {
            if (parameters.PlanTypes != null && parameters.PlanTypes.Any())
            {
                var planTypesAllowed = isRoaming
                    ? new List<PlanType> { PlanType.Roaming }
                    : new List<PlanType> { PlanType.OnNet, PlanType.OffNet, PlanType.Cross, PlanType.Data };

                // Except yields the requested types not in the allowed list; one such type is
                // enough to reject the request.
                var planTypesToOmit = parameters.PlanTypes.ToList().Except(planTypesAllowed);

                if (planTypesToOmit.Any())
                {
                    throw new KSAException((KSAExceptionCode.Plan)260006);
                }
            }

            // ??= replaces only a null list. An empty list passes the check above and is kept as
            // empty rather than taking the defaults.
            parameters.PlanTypes ??= planTypes;
        }

        /// <summary>
        ///     Get plan details by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<SecondaryPlanDTO> GetPlanDetails(int id)
        {
            // Id 0 is rejected with its own code before any lookup, separately from the not-found
            // code used when Find returns null.
            if (id == 0)
                throw new KSAException((KSAExceptionCode.Plan)260004);

            var plan = await _planRepository.Find(id);
            if (plan == null)
                throw new KSAException((KSAExceptionCode.Plan)260003);

            // Assigned tags are loaded separately and combined with the plan in the DTO.
            var tags = await _planRepository.GetTagsByPlanId(id);

            return new SecondaryPlanDTO(plan, tags);
        }

        /// <summary>
        ///     Get Plan details by id mobile
        /// </summary>
        /// <param name="id"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        public async Task<SecondaryPlanResponse> GetPlanDetails(int id, ServiceLanguage language)
        {
            if (id == 0)
                throw new KSAException((KSAExceptionCode.Plan)260004);

            var plan = await _planRepository.Find(id);
            if (plan == null)
                throw new KSAException((KSAExceptionCode.Plan)260003);

            // Find only confirms the id exists. The mobile view is built from the record returned
            // by GetByOfferingId for that plan's offering, with no categories passed to
            // AddonsMobile.
            var dbPlan = await _planRepository.GetByOfferingId(plan.OfferingId);
            if (dbPlan == null)
                throw new KSAException((KSAExceptionCode.Plan)260003);

            return new SecondaryPlanResponse(new AddonsMobile(dbPlan, null, language));
        }

        #endregion

        #region Import Data

        /// <summary>
        ///     Import Data from CSV
        /// </summary>
        /// <param name="file"></param>
        public async Task ImportBTLOffersXLS(IFormFile file)
        {
            // Any failure while reading the workbook or saving is logged with the method name and
            // rethrown unchanged.
            try
            {
                // The uploaded stream is opened read-only; the using declaration disposes the
                // document when the method ends.
                using var spreadsheetDocument = SpreadsheetDocument.Open(file.OpenReadStream(), false);

                var workbookPart = spreadsheetDocument.WorkbookPart;

                // Cell text is stored as indexes into the shared string table, so the whole table
                // is loaded once and passed to every cell lookup.
                var sharedStringItems = workbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>()
                    .ToList();

                // The sheet must be named Sheet1 after trimming. First throws
                // InvalidOperationException when no sheet matches, which the catch logs and
                // rethrows.
                var worksheetPart = workbookPart.Workbook.Sheets.Cast<Sheet>()
                    .Where(x => x.Name.Value.Trim() == "Sheet1")
                    .First();

                // The sheet's Id is a relationship id that resolves to the worksheet part holding
                // the rows.
                var workSheetPart = (WorksheetPart)(workbookPart.GetPartById(worksheetPart.Id));

                var workSheet = workSheetPart.Worksheet.GetFirstChild<SheetData>();

                var mapppedPlans = ParseWorksheet(workSheet, sharedStringItems);

                // All parsed rows are saved in one AddMany call. A parse error on any row throws
                // before this line, so such a failure saves nothing.
                await _planRepository.AddMany(mapppedPlans);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error @ImportBTLOffersXLS");
                throw;
            }
        }

        /// <summary>
        ///     Parse Worksheet
        /// </summary>
        /// <param name="workSheet"></param>
        /// <param name="sharedStringItems"></param>
        /// <returns></returns>
        private List<SecondaryPlan> ParseWorksheet(SheetData workSheet,
            List<SharedStringItem> sharedStringItems)
        {
            // Rows are materialised into an array so they can be indexed.
            var rows = workSheet.Elements<Row>().ToArray();

            //Skip header row
            var offers = new List<SecondaryPlan>();
            // Starts at index 1 to skip the header row. A sheet holding only a header yields an
            // empty list.
            for (var i = 1; i <= rows.Length - 1; i++)
            {
                offers.Add(ParseOffer(rows[i], sharedStringItems));
            }

            return offers;
        }

        /// <summary>
        ///     Parse Offers
        /// </summary>
        /// <param name="row"></param>
        /// <param name="sharedStringItems"></param>
        /// <returns></returns>
        private SecondaryPlan ParseOffer(Row row, List<SharedStringItem> sharedStringItems)
        {
            var plan = new SecondaryPlan();
            // Cells are keyed by column index, so each index below is a fixed spreadsheet column.
            // Column 2 feeds both OfferingName and DisplayNameEN, and columns 3, 10 and 11 are not
            // read.
            var cells = StoreService.GetCellsByColumn(row);
            plan.OfferingId = GetSharedStringItemById(cells[0], sharedStringItems);
            plan.OfferingName = GetSharedStringItemById(cells[2], sharedStringItems);
            plan.DisplayNameEN = GetSharedStringItemById(cells[2], sharedStringItems);
            plan.DisplayNameAR = GetSharedStringItemById(cells[1], sharedStringItems);
            // Convert.ToDecimal throws FormatException for non-numeric text, which aborts the
            // whole import; Convert.ToDecimal returns 0 for a null string.
            plan.Price = Convert.ToDecimal(GetSharedStringItemById(cells[4], sharedStringItems));

            plan.MainBenefitAR = GetSharedStringItemById(cells[5], sharedStringItems);
            plan.MainBenefitEN = GetSharedStringItemById(cells[6], sharedStringItems);
            plan.VoiceInternationalEN = GetSharedStringItemById(cells[7], sharedStringItems);
            plan.VoiceInternationalAR = GetSharedStringItemById(cells[8], sharedStringItems);
            // The validity column must hold a whole number; with ValidityPeriodType fixed to Day
            // on the next line it counts days, so 30 means a 30-day plan.
            plan.ValidityPeriod = Convert.ToInt32(GetSharedStringItemById(cells[9], sharedStringItems));
            plan.ValidityPeriodType = ValidityPeriodType.Day;
            plan.PlanDetailsEN = GetSharedStringItemById(cells[12], sharedStringItems);
            plan.PlanDetailsAR = GetSharedStringItemById(cells[13], sharedStringItems);
            plan.AddedDate = DateTime.UtcNow;
            // Every imported row becomes an active, new, non-deleted BTL plan for postpaid,
            // activated now, with a fixed expiration date and no initial balance.
            plan.PlanType = PlanType.BTL;
            plan.IsActive = true;
            plan.IsNew = true;
            plan.ActivationStartDate = DateTime.UtcNow;
            plan.OfferingStatus = OfferingStatus.Active;
            plan.ExpirationDate = new DateTime(2037, 1, 1);
            plan.IsDeleted = false;

            plan.PaymentType = PaymentType.Postpaid;
            plan.SendInitialBalance = false;

            return plan;
        }

        /// <summary>
        ///     Get shared item
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="sharedStringItems"></param>
        /// <returns></returns>
        public static string GetSharedStringItemById(Cell cell, List<SharedStringItem> sharedStringItems)
        {
            // Delegates to StoreService so both services resolve shared-string cells the same way.
            return StoreService.GetSharedStringItemById(cell, sharedStringItems);
        }

        #endregion

        #region Offering Components

        /// <summary>
        ///     Get all secondary offerings
        /// </summary>
        /// <returns></returns>
        public async Task<BaseListResponse<OfferingDTO>> GetAllSecondaryOfferings()
        {
            // Lists every supplementary offering straight from the offering service, uncached and
            // unfiltered against stored plans.
            var offerings = await _offeringHuaweiService.QueryAllSupplementaryOfferings();

            return new BaseListResponse<OfferingDTO>(offerings.Select(x => new OfferingDTO(x)));
        }

        /// <summary>
        ///     Get Available secondary plans
        /// </summary>
        /// <param name="msisdn"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        public async Task<BaseListResponse<AddonsMobile>> GetAvailableSecondaryPlans(string msisdn, ServiceLanguage language, bool isDataPlan = false)
        {
            // The event is submitted before the try block, so an exception from _adjustService
            // propagates instead of falling back to the guest list.
            await _adjustService.SubmitEvent(new AdjustEventPurchasePlanParameters(AdjustEvent.GET_AVAILABLE_ADDONS_PLAN, PaymentType.Postpaid, false, false, isDataPlan, false, 0, msisdn, 0));

            try
            {
                // The number-specific path. Any exception inside it, including a failed offering
                // query or a missing primary plan, is swallowed and falls through to the cached
                // guest list.
                if (!string.IsNullOrEmpty(msisdn))
                {
                    //Get primary offering for the phone number
                    var response = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(msisdn.RemoveCountryCode());
                    // The number's purchased primary offering is matched against the cached
                    // primary plans. A multi-SIM primary plan gets an empty list. Otherwise the
                    // allowed plan types come from GetPlanTypes, or just Data when isDataPlan is
                    // set.
                    var primaryPlan = (await GetCachedPrimaryPlans()).Where(p => p.OfferingId == response?.OfferingId)
                        .FirstOrDefault();

                    //if the primary is multi sim, return empty list of secondary plans
                    if (primaryPlan.IsMultiSimPlan)
                        return new BaseListResponse<AddonsMobile>();
                    
                    //Return secondary available plans or data secondary plan
                    return await GetSecondaryPlansByMsisdn<AddonsMobile>(msisdn, language, isDataPlan ? new PlanType[] { PlanType.Data } : GetPlanTypes(primaryPlan).ToArray());
                }
            }
            catch
            {
            }

            //Return all
            var guestCacheKey = $"{CLIENT_NAME}-{ALL_SP_PATHS}-{language}-{isDataPlan}";

            // Guest results are cached per language and data flag. For example, English with
            // isDataPlan false gives the key Plan-AllSecondaryPlans-English-False. The entry uses
            // the configured absolute and sliding expiry in days.
            return await _memoryCache.GetOrCreateAsync(guestCacheKey, async (entry) =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(TorroRex.Common.Environment.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(TorroRex.Common.Environment.General.cachingSlidingExpirationDays));
                // Guest mode passes a null primary plan, so GetPlanTypes returns every type except
                // Roaming unless only Data is requested.
                return await GetSecondaryPlansGuestMode<AddonsMobile>(language, isDataPlan 
                    ? new PlanType[] { PlanType.Data } 
                    : GetPlanTypes(null).ToArray());
            });
        }

        /// <summary>
        /// Variant for a caller that already has the primary plan. The event is raised inside the
        /// try, so its failures also fall back to the guest list.
        /// </summary>
        public async Task<BaseListResponse<AddonsMobile>> GetAvailableSecondaryPlansByPrimaryPlan(PrimaryPlan primaryPlan, ServiceLanguage language, bool isDataPlan = false)
        {
            try
            {
                if (primaryPlan != null)
                {

                    await _adjustService.SubmitEvent(new AdjustEventPurchasePlanParameters(AdjustEvent.GET_AVAILABLE_ADDONS_PLAN, PaymentType.Postpaid, false, false, isDataPlan, false, 0, primaryPlan.OfferingId.ToString(), 0));

                    // Passing a null msisdn sends GetSecondaryPlansByMsisdn down its unfiltered
                    // branch, so no per-number availability check is made; only the plan types
                    // derived from the primary plan narrow the list.
                    return await GetSecondaryPlansByMsisdn<AddonsMobile>(null, language, isDataPlan ? new PlanType[] { PlanType.Data } : GetPlanTypes(primaryPlan).ToArray()); ;
                }
            }
            catch
            {
            }

            // Same cache key and loader as GetAvailableSecondaryPlans, so both methods share one
            // guest entry per language and data flag.
            var guestCacheKey = $"{CLIENT_NAME}-{ALL_SP_PATHS}-{language}-{isDataPlan}";

            return await _memoryCache.GetOrCreateAsync(guestCacheKey, async (entry) =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(TorroRex.Common.Environment.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(TorroRex.Common.Environment.General.cachingSlidingExpirationDays));
                return await GetSecondaryPlansGuestMode<AddonsMobile>(language, isDataPlan
                    ? new PlanType[] { PlanType.Data }
                    : GetPlanTypes(null).ToArray());
            });
        }

        /// <summary>
        /// Maps a primary plan to the secondary plan types it may buy. Data primary gives [Data].
        /// Guest primary gives Cross, OffNet and OnNet. Any other primary gives every type except
        /// Roaming, Cross and Data. A null primary, used for guests, gives every type except
        /// Roaming.
        /// </summary>
        private List<PlanType> GetPlanTypes(PrimaryPlan primaryPlan)
        {
            // Enum.GetValues supplies every PlanType member, so types added to the enum later are
            // included by the Except branches.
            var planTypes = ((PlanType[])Enum.GetValues(typeof(PlanType)));
            List<PlanType> planTypesList = new List<PlanType>();

            if (primaryPlan != null)
            {
                if (primaryPlan.IsDataPlan)
                {
                    planTypesList.Add(PlanType.Data);
                }
                else if (primaryPlan.IsGuestPlan)
                {
                    planTypesList.AddRange(new List<PlanType>
                    {
                        PlanType.Cross,
                        PlanType.OffNet,
                        PlanType.OnNet
                    });
                }
                else
                {
                    planTypesList = planTypes.Except(new List<PlanType>
                    {
                        PlanType.Roaming,
                        PlanType.Cross,
                        PlanType.Data
                    }).ToList();
                }
            }
            else
            {
                planTypesList = planTypes.Except(new List<PlanType>
                {
                    PlanType.Roaming
                }).ToList();
            }

            return planTypesList;
        }

        /// <summary>
        ///     Get Available Roaming Plans
        /// </summary>
        /// <param name="msisdn"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        public async Task<BaseListResponse<RoamingPlansMobile>> GetAvailableRoamingPlans(string msisdn, int? clientId,
            ServiceLanguage language)
        {
            // With no number but a client id, the client's stored phone number is used. This
            // lookup is outside the try, so its exceptions reach the caller.
            if (string.IsNullOrEmpty(msisdn) && clientId != null)
            {
                var client = await _clientService.Get(clientId.Value);
                msisdn = client.PhoneNumber;
            }
            try
            {
                if (!string.IsNullOrEmpty(msisdn))
                {
                    //Get primary offering for the phone number
                    var response = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(msisdn.RemoveCountryCode());
                    // The primary plan is matched the same way as for add-ons. The event below
                    // reads primaryPlan's properties, and an exception there is swallowed by the
                    // catch, which falls back to the guest roaming list.
                    var primaryPlan = (await GetCachedPrimaryPlans()).Where(p => p.OfferingId == response?.OfferingId)
                        .FirstOrDefault();

                    // The clientId argument falls back to 0 through GetValueOrDefault when no
                    // client id was given.
                    await _adjustService.SubmitEvent(new AdjustEventParameters(AdjustEvent.GET_AVAILABLE_ROAMING_PLANS, primaryPlan.PaymentType, primaryPlan.IsHybrid, clientId.GetValueOrDefault(), 0, false, msisdn.RemoveCountryCode()));

                    // Guest primary plans get no roaming plans at all.
                    if (primaryPlan != null && primaryPlan.IsGuestPlan)
                    {
                        return new BaseListResponse<RoamingPlansMobile>();
                    }

                    //Return secondary available plans
                    return await GetSecondaryPlansByMsisdn<RoamingPlansMobile>(msisdn, language, PlanType.Roaming);
                }
            }
            catch
            {
            }

            //Return all but only roaming
            return await GetSecondaryPlansGuestMode<RoamingPlansMobile>(language, PlanType.Roaming);
        }

        /// <summary>
        ///     Get OnBoarding Data Secondary Plan
        /// </summary>
        /// <param name="paymentType"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        public async Task<SecondaryPlansResponse> GetOnBoardingSecondaryPlan(PaymentType paymentType,
            ServiceLanguage language, int? clientId)
        {
            // Filled by AddSecondaryPlan as objects and cast to AddonsMobile after all tasks
            // complete.
            var plans = new List<object>();
            var types = ((PlanType[])Enum.GetValues(typeof(PlanType)));

            IEnumerable<SecondaryPlanGridView> dbOnBoardingPlans;
            // The cache holds the unfiltered Data plans. Payment-type, status and expiry filtering
            // happens after the read, so one cached entry serves every payment type and stays
            // correct as plans expire.
            if (_memoryCache.TryGetValue(ONBOARDING_DATAPLAN_CACHE_KEY, out IEnumerable<SecondaryPlanGridView> cachedOnBoardingPlans))
            {
                _logger.LogTrace("Data Plans found in Cache.");

                dbOnBoardingPlans = cachedOnBoardingPlans;
            }
            else
            {

                // The cache-entry options are built only on a miss, together with the repository
                // load and Set below.
                _logger.LogTrace("Get Data Plans from Database and fill in memory cache.");
                // Set cache options.
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                    // Keep in cache for this time, reset time if accessed.
                    .SetAbsoluteExpiration(TimeSpan.FromDays(Common.Environment.General.cachingAbsoluteExpirationRelativeToNowDays))
                    .SetSlidingExpiration(TimeSpan.FromDays(Common.Environment.General.cachingSlidingExpirationDays))
                    .SetPriority(CacheItemPriority.Normal);

                // Loads every stored Data-type plan, regardless of payment type or status.
                dbOnBoardingPlans = await _planRepository.GetAllByType(PlanType.Data);

                _memoryCache.Set(ONBOARDING_DATAPLAN_CACHE_KEY, dbOnBoardingPlans, cacheEntryOptions);
            }


                    //Filter Plans by payment type
            dbOnBoardingPlans = dbOnBoardingPlans.Where(plan =>
                plan.OfferingStatus == OfferingStatus.Active &&
                plan.ExpirationDate >= DateTime.UtcNow &&
                plan.PaymentType == paymentType).ToList();

            // The filtered plans are logged as JSON for tracing before mapping.
            _logger.LogTrace("dbOnBoardingPlans after filtering ", JsonConvert.SerializeObject(dbOnBoardingPlans));

            // One mapping task per plan; they run concurrently and are awaited together, so the
            // order of plans does not depend on this list.
            var tasksT = new List<Task>();

            foreach (var dbPlan in dbOnBoardingPlans)
            {
                tasksT.Add(AddSecondaryPlan<AddonsMobile>(language, plans, dbPlan));
            }

            await Task.WhenAll(tasksT);
            _logger.LogTrace("set plans ", JsonConvert.SerializeObject(plans));

            // Every entry here is an AddonsMobile, because AddSecondaryPlan was called with that
            // type.
            var plansToReturn = plans.Cast<AddonsMobile>().ToList();
            _logger.LogTrace("plansToReturn after casting ", JsonConvert.SerializeObject(plansToReturn));
            var secondaryPlansResponse = new SecondaryPlansResponse(plansToReturn);
            _logger.LogTrace("plansToReturn after casting ", JsonConvert.SerializeObject(secondaryPlansResponse));
            // The primary data plan for the same payment type. Its Id and OfferingId are attached
            // to the response so the client can pair the add-on with that primary plan.
            var DataPlan = await _primaryPlanRepository.GetDataPlan(paymentType);

            _logger.LogTrace("plansToReturn after casting ", JsonConvert.SerializeObject(DataPlan));

            secondaryPlansResponse.PrimaryPlanId = DataPlan.Id;
            secondaryPlansResponse.PrimaryOfferingId = DataPlan.OfferingId;
            // Final order is by DataAmount ascending, then Price, then ValidityPeriodInDays. For
            // example, two 10 GB plans at 50 and 40 are listed with the 40 one first.
            secondaryPlansResponse.Items = secondaryPlansResponse.Items.OrderBy(p => p.DataAmount)
                .ThenBy(p => p.Price).ThenBy(v => v.ValidityPeriodInDays);

            return secondaryPlansResponse;
        }

        #endregion

        #region Plans

        /// <summary>
        ///     Get Secondary plans for guest mode
        /// </summary>
        /// <returns></returns>
        private async Task<BaseListResponse<T>> GetSecondaryPlansGuestMode<T>(ServiceLanguage language, params PlanType[] planTypes)
            where T : PlansMobile
        {
            // Guest list: every stored plan of the given types that is Active and not yet expired,
            // with no per-client check.
            var plans = new List<object>();
            var dbPlans = (await _planRepository.GetAllByType(planTypes)).Where(plan =>
                plan.OfferingStatus == OfferingStatus.Active && plan.ExpirationDate >= DateTime.UtcNow);

            // Plans whose OfferingId is in this fixed list are left out of the guest result.
            var excludedOfferingsIds = new List<string>()
            {
                "1510409368",
                "710482579",
                "1523009031"
            };
            // The remaining plans are mapped concurrently into the shared list, then ordered by
            // SortSecondaryPlans with no client-specific input.
            await Task.WhenAll(
                dbPlans.ToList().Where(x => !excludedOfferingsIds.Contains(x.OfferingId))
                    .Select(async dbPlan => { await AddSecondaryPlan<T>(language, plans, dbPlan); }));

            return new BaseListResponse<T>(
                _planRepository.SortSecondaryPlans<T>(plans.Cast<T>().ToList(), null, planTypes));
        }

        /// <summary>
        ///     Get client secondary plans
        /// </summary>
        /// <param name="msisdn"></param>
        /// <param name="language"></param>
        /// <param name="planTypes"></param>
        /// <returns></returns>
        private async Task<BaseListResponse<T>> GetSecondaryPlansByMsisdn<T>(string msisdn, ServiceLanguage language, params PlanType[] planTypes)
            where T : PlansMobile
        {
            // Collects mapped plans of type T for the sort at the end.
            var plans = new List<object>();

            //Check for active data secondary plans
            var allDbPlans = await _planRepository.GetAllByType(planTypes);
            // Only Active plans whose ExpirationDate has not passed are candidates, in both the
            // unfiltered and the per-number branch.
            var dbPlans = allDbPlans.Where(plan =>
                plan.OfferingStatus == OfferingStatus.Active && plan.ExpirationDate >= DateTime.UtcNow);

            //Validate client phone number
            if (string.IsNullOrEmpty(msisdn) || TorroRex.Common.Environment.General.Environment == "Staging")
            {
                // With no number, or when the environment is Staging, the result equals the guest
                // list: same exclusions, no availability check.
                var excludedOfferingsIds = new List<string>()
                {
                    "1510409368",
                    "710482579",
                    "1523009031"
                };
                await Task.WhenAll(
                    dbPlans.ToList().Where(x => !excludedOfferingsIds.Contains(x.OfferingId))
                        .Select(async dbPlan => { await AddSecondaryPlan<T>(language, plans, dbPlan); }));

                return new BaseListResponse<T>(
                    _planRepository.SortSecondaryPlans<T>(plans.Cast<T>().ToList(), null, planTypes));
            }
            // The country code is removed before the availability query so the number matches the
            // form the offering service is called with elsewhere.
            msisdn = msisdn.RemoveCountryCode();

            //Query Client Available Secondary Plans
            var clientSupplementaryOfferings =
                await _offeringHuaweiService.QueryAvailableSupplementaryOfferings(msisdn);
            var clientSupplementaryS = JsonConvert.SerializeObject(clientSupplementaryOfferings);
            _logger.LogTrace(" msisdn : " + msisdn + "clientSupplementaryOfferings : {plans}", clientSupplementaryS);
            // An empty or null availability answer returns an empty list rather than falling back
            // to guest mode; the serialized answer is logged either way.
            if (clientSupplementaryOfferings == null || !clientSupplementaryOfferings.Any())
            {
                _logger.LogTrace("enter if statment clientSupplementaryOfferings is  {plans} ", clientSupplementaryS);
                return new BaseListResponse<T>();
            }
            //Map all offerings with local available offering
            foreach (var dbPlan in dbPlans)
            {
                // A stored plan is kept only when its offering id is in the number's available
                // offerings and its type is one of the requested types. For example, a stored
                // OnNet plan whose offering is available is dropped when only Data was requested.
                var allowedOfferings = clientSupplementaryOfferings.Where(p =>
                        p.OfferingId == dbPlan.OfferingId && planTypes.Contains(dbPlan.PlanType))
                    .Select(a => a.OfferingId);

                if (dbPlan != null && allowedOfferings.Contains(dbPlan.OfferingId))
                {
                    // Matching plans are mapped one at a time here, unlike the concurrent mapping
                    // in guest mode.
                    await AddSecondaryPlan<T>(language, plans, dbPlan);
                }
            }
            plans.Cast<T>().ToList();
            // Sorting is delegated to the repository, with null for the second argument and the
            // requested plan types as the third.
            return new BaseListResponse<T>(
                _planRepository.SortSecondaryPlans<T>(plans.Cast<T>().ToList(), null, planTypes));
        }

        /// <summary>
        /// Maps one stored plan to the mobile model chosen by T. Add-ons load their categories by
        /// the plan's tag id; roaming plans need no categories. A null plan, or any other T, adds
        /// nothing.
        /// </summary>
        private async Task AddSecondaryPlan<T>(ServiceLanguage language, List<object> plans, SecondaryPlanGridView dbPlan)
            where T : PlansMobile
        {
            //Map Plan
            if (dbPlan != null)
            {
                if (typeof(T) == typeof(AddonsMobile))
                {
                    var categories2 = await _planCategoryTagRepository.GetCategoriesByTagId(dbPlan.PlanTagId);

                    plans.Add(new AddonsMobile(dbPlan, categories2, language));
                }

                else if (typeof(T) == typeof(RoamingPlansMobile))
                    plans.Add(new RoamingPlansMobile(dbPlan, language));
            }
        }

        /// <summary>
        /// Validate Offering
        /// </summary>
        /// <param name="offeringId"></param>
        /// <returns></returns>
        private async Task<SupplementaryOfferingDTO> ValidateOffering(string offeringId)
        {
            // Returns the offering for use by Create and Update, or throws a
            // supplementary-offering error when the offering service returns null.
            var offering = await _offeringHuaweiService.QuerySupplementaryOffering(offeringId);
            if (offering == null)
                throw new KSAException((KSAExceptionCode.SupplementaryOffering)270001);

            return offering;
        }

        /// <summary>
        ///     Validate plan
        /// </summary>
        /// <param name="plan"></param>
        /// <returns></returns>
        private async Task ValidatePlan(CreateSecondaryPlanRequest plan)
        {
            // Only a null request is rejected here; field values are not checked.
            if (plan == null)
                throw new KSAException((KSAExceptionCode.General)10706);
        }

        #endregion

        #region Received Data

        /// <summary>
        ///     Get Totals
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public async Task<TotalsBase> GetPlanTotals(SecondaryPlanParameters parameters, bool isRoaming,
            params PlanType[] planTypes)
        {
            // The same plan-type check and defaulting as GetAllPlans, so totals and pages are
            // computed over the same filter.
            VerifyPlanTypes(parameters, isRoaming, planTypes);

            return await _planRepository.GetTotals(parameters);
        }

        #endregion

        #region Delete

        /// <summary>
        ///     Delete secondary plan
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task Delete(int id)
        {
            // A missing plan throws not-found before anything is changed.
            var plan = await _planRepository.Find(id);
            if (plan == null)
                throw new KSAException((KSAExceptionCode.Plan)260003);

            // SoftDelete keeps the row; GetClientBalanceDetail skips deleted plans with its
            // IsDeleted check.
            await _planRepository.SoftDelete(plan);

            //Clean cache
            try
            {
                // Evicts the full secondary-plan list so cached readers stop returning the deleted
                // plan; exceptions from Remove are ignored.
                _memoryCache.Remove(SECONDARYPLAN_CACHE_KEY);
            }
            catch
            {
                //ignored
            }
        }

        /// <summary>
        ///     Get Categories for secondary plans
        /// </summary>
        /// <param name="msisdn"></param>
        /// <returns></returns>
        public async Task<BaseListResponse<CategoryDTO>> GetCategoriesForSecondaryPlans(string msisdn, ServiceLanguage language)
        {
            IEnumerable<PlanCategory> Categories;

            // Both branches read the same cached full category list; only the filter differs.
            var allCategoriesCacheKey = CATEGORIES_SECONDARY_PLANS_KEY;

            if (string.IsNullOrEmpty(msisdn))
            {
                // With no number, every category is returned from the cache, loaded from the
                // repository on a miss.
                Categories = await _memoryCache.GetOrCreateAsync(allCategoriesCacheKey, async (entry) =>
                {
                    entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(TorroRex.Common.Environment.General.cachingAbsoluteExpirationRelativeToNowDays);
                    entry.SetSlidingExpiration(TimeSpan.FromDays(TorroRex.Common.Environment.General.cachingSlidingExpirationDays));
                    return await _planCategoryRepository.GetAll();
                });
            }
            else
            {
                //Get Categories ids
                var allCategoryIdLists = GetAvailableSecondaryPlans(msisdn, language).Result.Items.Select(s => s.CategoryIdList).ToList();
                // Flattens the category ids of every add-on plan available to this number; an id
                // shared by several plans appears several times, which does not affect the filter
                // below.
                var allCategoryListIds = allCategoryIdLists.SelectMany(x => x).ToList();

                // The cached category list is reduced to categories whose Id is in that set. For
                // example, available plans with category lists {1,2} and {2,5} keep categories 1,
                // 2 and 5.
                Categories = (await _memoryCache.GetOrCreateAsync(allCategoriesCacheKey, async (entry) =>
                {
                    entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(TorroRex.Common.Environment.General.cachingAbsoluteExpirationRelativeToNowDays);
                    entry.SetSlidingExpiration(TimeSpan.FromDays(TorroRex.Common.Environment.General.cachingSlidingExpirationDays));
                    return await _planCategoryRepository.GetAll();
                })).Where(x => allCategoryListIds.Any(y => y == x.Id)).ToList();
            }
            // Each category's name is picked by language, English or Arabic, and both image ids
            // and URLs are passed through.
            return new BaseListResponse<CategoryDTO>(Categories?
                .Select(x => new CategoryDTO
                {
                    Id = x.Id,
                    Name = language == ServiceLanguage.English ? x.NameEN : x.NameAR,
                    ImageIdAR = x.ImageIdAR,
                    ImageIdEN = x.ImageIdEN,
                    ImageUrlAR = x.ImageUrlAR,
                    ImageUrlEN = x.ImageUrlEN
                }));
        }

        /// <summary>
        ///     Refresh Offering informations (an internal Job)
        /// </summary>
        /// <returns></returns>
        public async Task RefreshSecondaryPlans()
        {
            // The refresh runs only when the plans-update job flag is enabled in the environment
            // settings.
            if (!TorroRex.Common.Environment.General.EnablePlansUpdateJob)
                return;

            //Get settings
            var settings = await _settingsService.GetSettings();

            //Get Secondary availble offerings
            var secondaryOfferings = await _offeringHuaweiService.QueryAllSupplementaryOfferings();
            // An empty or null offering list is logged as an error and no stored plan is changed.
            if (secondaryOfferings == null || !secondaryOfferings.Any())
            {
                _logger.LogError("Error when updating secondary plans from Huawei");
                return;
            }

            //Update Plans
            var updatePlanTasks = new List<Task>();
            // Plans come from the cached list, so they are the ones last loaded under
            // SECONDARYPLAN_CACHE_KEY.
            var dbPlans = await GetCachedSecondaryPlans();
            // Only offerings with a matching stored plan are applied; stored plans whose offering
            // is missing from the answer keep their old values.
            foreach (var offering in secondaryOfferings)
            {
                //Get db plan
                var dbPlan =
                    dbPlans.FirstOrDefault(p => p.OfferingId == offering.OfferingId);
                if (dbPlan == null)
                    continue; //Plan does not exit

                //Fill dbPlan
                dbPlan.OfferingName = offering.OfferingName;
                dbPlan.OfferingStatus = offering.OfferingStatus;
                dbPlan.ExpirationDate = offering.ExpirationDate;
                dbPlan.IsActive = offering.OfferingStatus == OfferingStatus.Active;
                // A zero OneTimeCost leaves the stored price unchanged instead of setting it to
                // zero.
                if (offering.OneTimeCost != 0)
                    dbPlan.Price = offering.OneTimeCost.ConvertHuaweiPrice(settings[SettingsType.ConversionRate]);

                //Update dbPlan
                updatePlanTasks.Add(_planRepository.Update(dbPlan));
            }

            //Execute all tasks
            if (updatePlanTasks.Any())
                await Task.WhenAll(updatePlanTasks);
        }

        /// <summary>
        ///     Get secondary plan details text with price (and promo price if any)
        /// </summary>
        /// <param name="planId"></param>
        /// <param name="clientId"></param>
        /// <param name="language"></param>
        /// <param name="promoCode"></param>
        /// <returns></returns>
        public async Task<SecondaryPlanDetailsDto> GetSecondaryPlanDetails(int planId, int? clientId, ServiceLanguage language, string promoCode = null)
        {
            // The plan is looked up in the cached list by its local Id, and a missing plan throws
            // not-found.
            var dbPlan = (await GetCachedSecondaryPlans()).FirstOrDefault(p => p.Id == planId);
            if (dbPlan == null)
                throw new KSAException((KSAExceptionCode.Plan)260003);

            var oldPrice = string.Empty;
            // Price text uses the "0.##" format: 30 becomes "30", 25.5 stays "25.5" and 12.346
            // becomes "12.35". The English text uses a "SAR " prefix and the Arabic text its own
            // prefix.
            var price = language == ServiceLanguage.English
                ? "SAR " + dbPlan.Price.ToString("0.##")
                : "ريال " + dbPlan.Price.ToString("0.##");

            if (!string.IsNullOrEmpty(promoCode))
            {
                // A promotion is looked up by code and plan id, with null passed for the second
                // argument.
                var promotion = await _promoRepository.GetByCodeAndOffer(promoCode, null, planId);
                if (promotion != null)
                {
                    // With a promotion, the displayed price becomes the discounted one, and the
                    // undiscounted price moves to oldPrice.
                    var discountedPrice = dbPlan.Price.ApplyDiscount(promotion.DiscountPercentage).ToString("0.##");
                    price = language == ServiceLanguage.English ? "SAR " + discountedPrice : "ريال " + discountedPrice;
                    oldPrice = language == ServiceLanguage.English
                        ? "SAR " + dbPlan.Price.ToString("0.##")
                        : "ريال " + dbPlan.Price.ToString("0.##");
                }
            }

            // The localized details template has its {price} and {oldPrice} placeholders filled
            // in. With no promotion, {oldPrice} becomes an empty string.
            var planDetails = new SecondaryPlanDetailsDto
            {
                SecondaryPlanDetails = (language == ServiceLanguage.English ? dbPlan.PlanDetailsEN : dbPlan.PlanDetailsAR)
                    .Replace("{price}", price)
                    .Replace("{oldPrice}", oldPrice)
            };

            // The phone number is fetched only when a client id is known; otherwise the event
            // carries an empty number.
            var phoneNumber = string.Empty;
            if (clientId.HasValue)
                phoneNumber = await _clientService.GetPhoneNumber(clientId.Value);

            // The event reports the undiscounted stored price, not the promo price shown to the
            // user.
            await _adjustService.SubmitEvent(new AdjustEventPurchaseAddonParameters(AdjustEvent.GET_ADDON_PLAN_DETAILS, dbPlan.PlanType, clientId.GetValueOrDefault(), phoneNumber, (float)dbPlan.Price, dbPlan.OfferingName, dbPlan.OfferingName, dbPlan.OfferingId));

            return planDetails;
        }

        /// <summary>
        ///     Get offering id of a secondary plan
        /// </summary>
        /// <param name="planId"></param>
        /// <returns></returns>
        public async Task<string> GetOfferingId(int? planId)
        {
            // A missing plan id returns null without a lookup, while an unknown id throws
            // not-found.
            if (!planId.HasValue)
                return null;

            var plan = await _planRepository.Find(planId.Value);
            if (plan == null)
                throw new KSAException((KSAExceptionCode.Plan)260003);

            return plan.OfferingId;
        }

        /// <summary>
        ///     Get client balance detail for a secondary plan
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <param name="offeringId"></param>
        /// <param name="clientId"></param>
        /// <param name="language"></param>
        /// <param name="discountedSecondaryPlanPrice"></param>
        /// <returns></returns>
        public async Task<ClientBalanceDetail> GetClientBalanceDetail(string phoneNumber, string offeringId, int? clientId, ServiceLanguage language, decimal? discountedSecondaryPlanPrice = null)
        {
            // Validate phone number
            var clientPhoneNumber = await _clientService.GetPhoneNumber(clientId);
            // A blank number falls back to the client's own number. A different number must be
            // linked to the client, otherwise a client error is thrown.
            if (string.IsNullOrEmpty(phoneNumber))
            {
                phoneNumber = clientPhoneNumber;
            }
            else if (phoneNumber != clientPhoneNumber)
            {
                var phoneNumberMatchingClientId = await _clientService.ValidateMsisdnWithClientId(clientId, phoneNumber);
                if (!phoneNumberMatchingClientId)
                    throw new KSAException((KSAExceptionCode.Client)20032);
            }

            // Get client's balance details from BSS
            var balanceDetail = !string.IsNullOrEmpty(phoneNumber)
                ? await _accountHuaweiService.QueryClientBalanceDetails(phoneNumber)
                : null;

            // The plan is found among cached plans by offering id, skipping soft-deleted ones; a
            // blank offering id gives a null plan.
            var secondaryPlans = await GetCachedSecondaryPlans();
            var secondaryPlan = !string.IsNullOrEmpty(offeringId)
                ? secondaryPlans.FirstOrDefault(x => x.OfferingId == offeringId && !x.IsDeleted)
                : null;

            // A discounted price supplied by the caller is used as is, returning before the promo
            // lookup and before any event is sent.
            if (discountedSecondaryPlanPrice.HasValue)
                return new ClientBalanceDetail(discountedSecondaryPlanPrice.Value, balanceDetail, secondaryPlan, language);

            try
            {
                // A nonzero promo discount returns the discounted price at once. Errors in the
                // promo lookup are logged with the number and offering id and then ignored,
                // falling through to the full price.
                var promoDiscount = await _promoOffersService.GetPromoDiscount(phoneNumber, offeringId);
                if (promoDiscount != 0)
                    return new ClientBalanceDetail(secondaryPlan.Price.ApplyDiscount(promoDiscount), balanceDetail, secondaryPlan, language);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error @GetClientBalanceDetail while calculating promo discount for number: " + phoneNumber + ", SecondaryOfferId: " + offeringId);
            }

            // Built with the plan's own price; the recharge check below reads its IsNeedRecharge.
            var clientBalanceDetail = new ClientBalanceDetail(secondaryPlan, balanceDetail, language);

            // A balance-detail event is always sent on this path, and a second need-recharge event
            // only when the balance is short.
            await _adjustService.SubmitEvent(new AdjustEventPurchaseAddonParameters(AdjustEvent.GET_ADDON_BALANCE_DETAIL, secondaryPlan.PlanType, clientId.GetValueOrDefault(), phoneNumber, (float)secondaryPlan.Price, secondaryPlan.OfferingName, secondaryPlan.OfferingName, secondaryPlan.OfferingId));

            if (clientBalanceDetail.IsNeedRecharge)
                await _adjustService.SubmitEvent(new AdjustEventPurchaseAddonParameters(AdjustEvent.ADDON_NEED_RECHARGE, secondaryPlan.PlanType, clientId.GetValueOrDefault(), phoneNumber, (float)secondaryPlan.Price, secondaryPlan.OfferingName, secondaryPlan.OfferingName, secondaryPlan.OfferingId));

            return clientBalanceDetail;
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Primary plans are cached under one key. When CachingEnableFreeCache is on, the key is
        /// removed before every read, forcing a repository load on each call.
        /// </summary>
        private async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            var cacheKey = CLIENT_PRIMARY_PLANS_KEY;
            if (TorroRex.Common.Environment.General.CachingEnableFreeCache)
                _memoryCache.Remove(cacheKey);
            return await _memoryCache.GetOrCreateAsync(cacheKey, async (entry) =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(TorroRex.Common.Environment.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(TorroRex.Common.Environment.General.cachingSlidingExpirationDays));
                return await _primaryPlanRepository.GetAll();
            });
        }

        /// <summary>
        ///     Get plans from database and memory caching
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<SecondaryPlan>> GetCachedSecondaryPlans()
        {
            // Same pattern for all secondary plans; the full list from _planRepository.GetAll is
            // cached and later filtered in memory by callers.
            var cacheKey = SECONDARYPLAN_CACHE_KEY;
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
        ///     GetSecondaryPlanByType
        /// </summary>
        /// <param name="planType"></param>
        /// <returns></returns>
        public async Task<IEnumerable<SecondaryPlan>> GetSecondaryPlanByType(PlanType planType) =>
                await _planRepository.GetPlanByType(planType);

        /// <summary>
        ///     Get plan by offer id
        /// </summary>
        /// <param name="offerId"></param>
        /// <returns></returns>
        public async Task<SecondaryPlan> GetPlanByOfferId(string offerId) =>
                await _planRepository.GetPlanByOfferId(offerId);

        #endregion

        #region Retention Offer Search

        /// <summary>
        /// Get retention offers based on client's existing secondary plans
        /// Uses SegmentRetentionOffer table to find matching retention offers
        /// </summary>
        /// <param name="msisdn">Client phone number</param>
        /// <param name="language">Service language</param>
        /// <returns>List of retention offers</returns>
        public async Task<List<RetentionOfferDto>> GetRetentionOffersAsync(string msisdn, int? clientId, ServiceLanguage language)
        {
            // Checks run in order: purchased offerings, recent retention subscription, configured
            // retention offers, then mapping to cached plans. The first one that fails returns an
            // empty list.
            _logger.LogInformation("Retention flow started for MSISDN: {Msisdn}", msisdn);
            
            // 1. Get client's supplementary offerings from BSS - this already returns only the offering IDs
            var allPurchasedOfferings = await _offeringHuaweiService.QueryPurchasedSupplementaryOfferings(msisdn);   

            // 2. Extract offering IDs directly - these are our segment offering IDs
            var offeringIds = allPurchasedOfferings.Select(x => x.OfferingId).ToList();

            
            // 3. Check if we have supplementary offerings
            if (!offeringIds.Any())
            {
                // With no purchased supplementary offerings there is nothing to match against, so
                // an empty list is returned.
                _logger.LogWarning("No supplementary offerings returned from BSS for MSISDN: {Msisdn}. No retention offers will be shown.", msisdn);
                return new List<RetentionOfferDto>();
            }

            // 2.1 - RULE: Check if client has already used retention offer within the eligibility period
            var ninetyDaysAgo = DateTime.UtcNow.AddDays(-Common.Environment.General.RetentionOfferEligibilityDays);
            // The cutoff is now minus RetentionOfferEligibilityDays. For example, with a setting
            // of 30, a subscription 10 days ago blocks all offers, while one 40 days ago does not.
            var hasRecentSubscription = await _retentionOfferSubscriptionRepository.HasRecentSubscriptionAsync(msisdn, clientId, ninetyDaysAgo);
            
            if (hasRecentSubscription)
            {
                _logger.LogInformation("MSISDN: {Msisdn} already used retention offer within last 90 days. No offers will be returned.", msisdn);
                return new List<RetentionOfferDto>();
            }
            
            // 4. Query SegmentRetentionOffer repository with our offering IDs
            var retentionOffers = await _segmentRetentionOfferRepository.GetBySegmentOfferingIdsAsync(offeringIds);
            // 5. Convert to DTOs if found matching retentions offers
            if (retentionOffers == null || !retentionOffers.Any())
            {
                _logger.LogInformation("No retention offers configured for MSISDN: {Msisdn} with OfferingIds: {@OfferingIds}", msisdn, offeringIds);
                return new List<RetentionOfferDto>();
            }
            
            // The count logged is the number of configured retention offers matched to the
            // client's purchased offerings.
            _logger.LogInformation("Returning {Count} retention offers to mobile app for MSISDN: {Msisdn}", retentionOffers.Count(), msisdn);
            // 5.1 get Plan details from cached secondary plans
            var secondaryPlans= await GetCachedSecondaryPlans();

            //5.2 Convert to DTOs
            return retentionOffers.Select(x =>
            {
                // Each retention offer's RetentionOfferId is matched to a cached secondary plan's
                // OfferingId, which supplies its local id, title, price and description.
                var secondaryPlan = secondaryPlans.FirstOrDefault(s => s.OfferingId == x.RetentionOfferId);
            
                // Validity text depends on language. English gives "1 Day" for 1 and "7 Days" for
                // 7, while Arabic uses a single suffix for any count.
                return new RetentionOfferDto
                {
                    RetentionOfferId = x.RetentionOfferId,
                    PlanId = secondaryPlan.Id,
                    Title = (language == ServiceLanguage.Arabic ? secondaryPlan.DisplayNameAR : secondaryPlan.DisplayNameEN),
                    Price = secondaryPlan.Price,
                    Description = language == ServiceLanguage.Arabic ? secondaryPlan.MainBenefitAR : secondaryPlan.MainBenefitEN,
                    Validity = (language != ServiceLanguage.Arabic
                        ? (secondaryPlan.ValidityPeriod != 1
                            ? secondaryPlan.ValidityPeriod + " Days"
                            : secondaryPlan.ValidityPeriod + " Day")
                        : secondaryPlan.ValidityPeriod + " يوم")
                  };
            }).ToList();
        }

        /// <summary>
        /// Get client balance detail for a specific retention offer plan
        /// </summary>
        /// <param name="msisdn">Client phone number</param>
        /// <param name="retentionOfferId">Retention offer ID</param>
        /// <param name="language">Service language</param>
        /// <returns>Client balance detail</returns>
        public async Task<ClientBalanceDetail> GetRetentionOfferBalanceDetail(string msisdn, int? clientId, string retentionOfferId, ServiceLanguage language)
        {
            // The number is normalized before it is compared with the client's stored number.
            msisdn = msisdn.RemoveCountryCode();
            _logger.LogInformation("Checking retention offer balance for clientId: {clientId}, msisdn: {msisdn}, retentionOfferId: {retentionOfferId}", clientId, msisdn, retentionOfferId);
            // Validate msisdn
            var clientMsisdn = await _clientService.GetPhoneNumber(clientId);
            if (string.IsNullOrEmpty(msisdn))
            {
                msisdn = clientMsisdn;
            }
            else if (msisdn != clientMsisdn)
            {
                var msisdnMatchingClientId = await _clientService.ValidateMsisdnWithClientId(clientId, msisdn);
                if (!msisdnMatchingClientId)
                    throw new KSAException((KSAExceptionCode.Client)20032);
            }
            
            // After the fallback the number may still be empty, for example when the client has no
            // stored number, and then a client error is thrown.
            if(string.IsNullOrEmpty(msisdn))
                throw new KSAException((KSAExceptionCode.Client)20006);

            // Validate the retention offer exists
            var retentionOffer = await _segmentRetentionOfferRepository.GetByRetntionOfferingIdAsync(retentionOfferId);
            // The retention offer must be configured; otherwise a supplementary-offering error is
            // thrown before the balance query.
            if (retentionOffer == null)
                throw new KSAException((KSAExceptionCode.SupplementaryOffering)270003);

            // Get client's balance details from BSS
            var balanceDetail = !string.IsNullOrEmpty(msisdn)
                ? await _accountHuaweiService.QueryClientBalanceDetails(msisdn)
                : null;

            // Get the secondary plan from cached plans
            var secondaryPlans = await GetCachedSecondaryPlans();
            // The plan backing the retention offer is found in the cached secondary plans by
            // offering id.
            var secondaryPlan = secondaryPlans.FirstOrDefault(s => s.OfferingId == retentionOfferId);
            
            // The balance detail is built from the plan's stored price together with the retention
            // offer, so no promo discount is applied here.
            return new ClientBalanceDetail(
                secondaryPlan.Price,
                balanceDetail,
                retentionOffer,
                secondaryPlan,
                language
            );
        }

        #endregion
    }
}

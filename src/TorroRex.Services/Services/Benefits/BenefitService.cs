/*
 * Manages benefits for both the admin side and the mobile app. It creates, updates and
 * soft-deletes benefit records together with their attachments, tags and redeemable stock, and
 * builds localized listing and detail views for signed-in clients and guests. Add and Update run
 * their writes inside a serializable unit of work from a TransactionSession, commit, and then
 * re-read the result through GetDetails. Mobile reads fetch benefit rows, filter them, attach
 * home-page teaser images through one batched GetBenefitsAttachments query, and wrap them in view
 * models. Tag lists, per-language benefit details and carousel banners are kept in the shared
 * IMemoryCache. DeleteBenefitsJob later purges soft-deleted benefits along with their dependent
 * rows.
 */
using Hangfire;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.AttachmentModels;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Entities.API.Models.BenefitModels.Mobile;
using TorroRex.Entities.API.Models.CarouselModels;
using TorroRex.Entities.API.Models.ClientModels.Mobile;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.TagModels;
using TorroRex.Entities.API.Models.WBK;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Attachment = TorroRex.Entities.Database.Models.Attachment;


namespace TorroRex.Services.Services.Benefits
{
    /// <summary>
    /// Holds no per-request state beyond the injected collaborators and the inherited _services,
    /// _memoryCache and _appSettings, so a single instance can serve many calls. The only mutable
    /// data it touches lives in the memory cache it shares with other services.
    /// </summary>
    public class BenefitService : BaseService, IBenefitService
    {
        private readonly IBenefitRepository _benefitRepository;
        private readonly IAttachmentRepository _attachmentRepository;
        private readonly IBenefitValidationPickupStrategy _benefitPickupStrategy;
        private readonly IBenefitAttachmentService _benefitAttachmentService;
        private readonly IRedeemedBenefitService _redeemedBenefitService;
        private readonly INotificationService _notificationService;
        private readonly IBenefitTagRepository _benefitTagRepository;
        private readonly ITagRepository _tagRepository;
        private readonly IRedeemedBenefitRepository _redeemedBenefitRepository;
        private readonly ICarouselEntityRepository _carouselRepository;
        private readonly ILogger<BenefitService> _logger;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly IPrimaryPlanRepository _planRepository;
        private readonly IClientService _clientService;
        private readonly IWBKService _wbkService;
        private readonly IAccountHuaweiService _accountHuaweiService;

        /// <summary>
        /// BENEFIT_BY_ID_KEY and CAROUSEL_ENTITY_KEY are prefixes that get a suffix appended. For
        /// example, benefit 42 in ServiceLanguage.EN is cached under
        /// "Benefit:get-benefit-by-id#42EN", and the banners under
        /// "Carousel:carousel-mobile-entity#Benefits_Banners".
        /// </summary>
        private const string BENEFIT_BY_ID_KEY = "Benefit:get-benefit-by-id#";
        /// <summary>
        /// The two tag keys name single global entries with no suffix. This class never removes
        /// them, so they only change when they expire.
        /// </summary>
        private const string BENEFITS_TAGS_KEY = "Benefit:get-benefit-tags";
        private const string BENEFITS_ACTIVE_TAGS_KEY = "Benefit:get-benefits-active-tag";
        private const string CAROUSEL_ENTITY_KEY = "Carousel:carousel-mobile-entity#";

        /// <summary>
        /// Every collaborator is resolved once, here, through the provider's extension getters.
        /// GetRequiredService throws at construction if no ILogger&lt;BenefitService&gt; is
        /// registered.
        /// </summary>
        public BenefitService(IServiceProvider services, IMemoryCache memoryCache) : base(services, memoryCache)
        {
            _benefitRepository = services.GetBenefitRepository();
            _attachmentRepository = services.GetAttachmentRepository();
            _benefitPickupStrategy = services.GetBenefitValidationStrategy();
            _benefitAttachmentService = services.GetBenefitAttachmentService();
            _redeemedBenefitService = services.GetRedeemedBenefitService();
            _notificationService = services.GetNotificationService();
            _benefitTagRepository = services.GetBenefitTagRepository();
            _tagRepository = services.GetTagRepository();
            _carouselRepository = services.GetCarouselEntityRepository();
            _redeemedBenefitRepository = services.GetBenefitRedeemedRepository();
            _logger = services.GetRequiredService<ILogger<BenefitService>>();
            _offeringHuaweiService = services.GetOfferingHuaweiService();
            _planRepository = services.GetPrimaryPlanRepository();
            _clientService = services.GetClientService();
            _wbkService = services.GetWBKService();
            _accountHuaweiService = services.GetAccountHuaweiService();
        }

        /// <summary>
        /// Creates a benefit and all of its dependent rows in one transaction, then returns the
        /// freshly read details. The benefit row is inserted first because the attachments,
        /// redeemed records and tags all need its generated Id.
        /// </summary>
        public async Task<BenefitWithAttachmentsDetails> Add(BenefitWithAttachmentsDetails details, Stream file, int userId)
        {
            // The validator is chosen by details.Type, and its return value replaces details, so
            // every later step works on the validated object rather than the caller's input.
            var benefitValidator = _benefitPickupStrategy.PickupStrategy(details.Type);
            details = benefitValidator.ValidateBenefit(details);
      
            using (var transactionSession = new TransactionSession(_services))
            {
                var uow = transactionSession.UnitOfWork;
                // Serializable isolation keeps concurrent writers from interleaving with the
                // multi-table insert until Commit or Rollback.
                uow.Begin(IsolationLevel.Serializable);
                try
                {           
                    var benefit = await uow.BenefitRepository.Add(Benefit.FromBenefitDetails(details), userId);

                    _logger.LogInformation("Adding a new benefit " + JsonConvert.SerializeObject(benefit));
                    // These five operations are started without awaiting between them, and all of
                    // them share the same uow. They are joined by the WhenAll below, and the first
                    // fault surfaces there and is routed to the catch block for rollback.
                    var addingBenefitAttachmentENTask = _benefitAttachmentService.HandleAttachmentsOnAdd(details.BenefitAR.GetAttachments(), benefit.Id, ServiceLanguage.AR, uow);
                    var addingBenefitAttachmentARTask = _benefitAttachmentService.HandleAttachmentsOnAdd(details.BenefitEN.GetAttachments(), benefit.Id, ServiceLanguage.EN, uow);
                    var updatingBenefitTask = uow.BenefitRepository.Update(benefit);
                    _logger.LogInformation("Updating the new benefit " + JsonConvert.SerializeObject(benefit));
                    // The redeemed-benefit service gets the uploaded stream and
                    // details.AvailableQuantity. Per the log line, it creates that many
                    // redeemed-benefit records for the new Id.
                    var addingBenefitRedeemedTask = _redeemedBenefitService.Add(benefit.Id, benefit.Type, file, details.AvailableQuantity, uow);
                    _logger.LogInformation($"Adding {details.AvailableQuantity} redeemed benefit records for the new benefit: {benefit.Id}");
                    var addingBenefitTagTask = uow.BenefitTagRepository.AddManyTagsBenefit(benefit.Id, details.BenefitTags);
                    _logger.LogInformation("Adding benefit tags for the new benefit: " + JsonConvert.SerializeObject(details.BenefitTags));
                    await Task.WhenAll(addingBenefitAttachmentARTask, addingBenefitAttachmentENTask, addingBenefitRedeemedTask, updatingBenefitTask, addingBenefitTagTask);
                    _logger.LogInformation($"Completed adding the new benefit {benefit.Id} and its associated data");
                    
                    // Commit happens before GetDetails because GetDetails reads through the
                    // class-level repositories rather than uow, so it only sees the committed
                    // state.
                    uow.Commit();
                    var benefitDetails = await GetDetails(benefit.Id);
                    _logger.LogInformation("Return new benefit details: " + JsonConvert.SerializeObject(benefitDetails));

                    // The push notification is scheduled only for benefits created as Active.
                    // Hangfire runs it 30 seconds after this call, once the commit above has
                    // completed.
                    if(benefit.Status == BenefitStatus.Active)
                        BackgroundJob.Schedule(() => _notificationService.PushNewlyCreatedBenefitNotification(benefit.Id, userId), new TimeSpan(0, 0, 30));
                    
                    return benefitDetails;
                }
                catch (Exception)
                {
                    // Rollback undoes every write made through uow, and the bare throw rethrows
                    // the original exception with its stack intact.
                    uow.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Replaces a benefit's attachments, tags, properties and stock inside one serializable
        /// transaction, and rejects any change of benefit type.
        /// </summary>
        public async Task<BenefitWithAttachmentsDetails> Update(int id, BenefitWithAttachmentsDetails details, int userId)
        {
            var benefitValidator = _benefitPickupStrategy.PickupStrategy(details.Type);
            details = benefitValidator.ValidateBenefit(details);

            using (var transactionSession = new TransactionSession(_services))
            {
                var uow = transactionSession.UnitOfWork;
                uow.Begin(IsolationLevel.Serializable);
                try
                {                   
                    // Attachments are keyed by details.Id when it is present and by the id
                    // argument otherwise. English is handled before Arabic, and each call is
                    // awaited in turn.
                    await _benefitAttachmentService.HandleAttachmentsOnUpdate(details.BenefitEN.GetAttachments(), details.Id ?? id, ServiceLanguage.EN, uow);
                    await _benefitAttachmentService.HandleAttachmentsOnUpdate(details.BenefitAR.GetAttachments(), details.Id ?? id, ServiceLanguage.AR, uow);
                    // Tags are replaced wholesale. Every existing link is deleted here, and the
                    // list in details.BenefitTags is re-inserted further down.
                    await uow.BenefitTagRepository.DeleteAllFromBenefit(id);

                    var benefit = await uow.BenefitRepository.Get(id);
                    // The stored type must equal details.Type, or the update fails with
                    // InvalidBenefitID. Because this check runs after the attachment and tag
                    // changes, the rollback in the catch block is what discards those changes.
                    if (benefit.Type != details.Type)
                        throw new KSAException(KSAExceptionCode.Benefit.InvalidBenefitID);
                    // When IsDifferentUpdateType reports true, the redeemed-benefit service checks
                    // existing redeemed records before anything else changes. A throw from that
                    // check rolls back the whole update.
                    if (benefit.IsDifferentUpdateType(details.Type))
                        await _redeemedBenefitService.ValidateChangeOfBenefitType(id, uow);

                    // UpdateProperties copies the incoming values onto the tracked entity in
                    // memory. The three writes below then run concurrently against the same uow.
                    benefit.UpdateProperties(details);
                    var tasks = new Task [] {
                           uow.BenefitRepository.Update(benefit, userId),
                           _redeemedBenefitService.Update(benefit.Id, benefit.Type, details.AvailableQuantity, uow),
                           uow.BenefitTagRepository.AddManyTagsBenefit(benefit.Id, details.BenefitTags)};
                    await Task.WhenAll(tasks);

                    uow.Commit();
                    
                    // Reading after Commit returns the persisted state, including the tags and
                    // attachments just rewritten.
                    return await GetDetails(benefit.Id);
                }
                catch (Exception)
                {
                    uow.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds the admin detail view by combining the benefit row, every attachment, the tag
        /// view and the redeemed count for benefitId.
        /// </summary>
        public async Task<BenefitWithAttachmentsDetails> GetDetails(int benefitId)
        {
            var benefitDetailsTask = _benefitRepository.GetDetails(benefitId);
            var attachmentsTask = _attachmentRepository.GetBenefitImages(benefitId);
            var benefitTagTask = _benefitTagRepository.GetTagsViewByBenefit(benefitId);
            // The three repository calls above are already running, so this awaited count overlaps
            // with them.
            var countOfRedeemed = await _redeemedBenefitService.GetRedeemedCount(benefitId);

            // After WhenAll, the awaits below only unwrap results that are already complete.
            await Task.WhenAll(benefitDetailsTask, attachmentsTask, benefitTagTask);

            var attachments = await attachmentsTask;
            var benefitDetails = await benefitDetailsTask;
            var benefitTag = await benefitTagTask;

            // The Select is deferred, so the pairing runs whenever the sequence is enumerated. A
            // redeem attachment is paired with the NQR image of the same language. For example,
            // Redeem EN (id 5) with NQR EN (id 9) becomes AttachmentModel(x, 9), while a Redeem AR
            // with no AR NQR image falls through to the plain constructor.
            return new BenefitWithAttachmentsDetails(benefitDetails, attachments.Select(x =>
            {
                if(x.Category == AttachmentCategory.Benefit_Attachment_Redeem)
                {
                    var redeemImage = attachments.FirstOrDefault(t => t.Category == AttachmentCategory.Benefit_NQR_Image && x.FileLanguage == t.FileLanguage);
                    if (redeemImage != null)
                        return new AttachmentModel(x, redeemImage.Id);
                }
                return new AttachmentModel(x);

            }),
                                                 benefitTag,
                                                 countOfRedeemed);
        }

        /// <summary>
        /// Assembles the mobile offers screen: localized active tags, the benefit list for a client
        /// or for a guest, banner carousel items, and the categories present in the list.
        /// </summary>
        public async Task<BenefitOffersViewMobile> GetBenefitOffersMobile(BenefitOfferParameters parameters, ServiceLanguage language, int? clientId)
        {
            // GetOrCreateAsync runs the factory only when the key is missing. The result is then
            // reused by every caller, whatever their language or client.
            var benefitTags = await _memoryCache.GetOrCreateAsync(BENEFITS_TAGS_KEY,
                                                                 async entry =>
                                                                 {
                                                                     // The entry is evicted when the absolute lifetime
                                                                     // ends or when it goes unread for the sliding
                                                                     // period, whichever comes first. Both lengths are in
                                                                     // days from app settings.
                                                                     entry.AbsoluteExpirationRelativeToNow = System.TimeSpan.FromDays(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                                                                     entry.SetSlidingExpiration(System.TimeSpan.FromDays(_appSettings.General.cachingSlidingExpirationDays));
                                                                     return await _benefitTagRepository.GetTagsView();
                                                                 });
            var tags = await _memoryCache.GetOrCreateAsync(BENEFITS_ACTIVE_TAGS_KEY,
                                                                 async entry =>
                                                                 {
                                                                     entry.AbsoluteExpirationRelativeToNow = System.TimeSpan.FromDays(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                                                                     entry.SetSlidingExpiration(System.TimeSpan.FromDays(_appSettings.General.cachingSlidingExpirationDays));
                                                                     return await _tagRepository.GetActive();
                                                                 });
            // Tags are sorted by OrderPosition before localization, so the client receives them in
            // configured order.
            var benefitsView = new BenefitOffersViewMobile()
            {
                Tags = tags.OrderBy(tag => tag.OrderPosition).Select(tag => TagDetailsMobileView.FormTag(tag, language))
            };

            // A client id selects the client-specific repository query. Without one, the guest
            // query is used.
            if (clientId != null)
            {
                // Benefits flagged IsNotWorbBrirero are dropped. ToList materializes the rest, so
                // the TeaserImages set below stay on the same instances that are later projected.
                var benefits = (await _benefitRepository.GetBenefitOffersMobile(parameters,
                                                                          language,
                                                                          clientId.Value))
                                                                          .Where(x => !x.IsNotWorbBrirero)
                                                                          .ToList();

                var benefitsAttachments = await GetBenefitsAttachments(benefits.Select(b => b.Id),
                                                                      language,
                                                                      AttachmentCategory.Benefit_Attachment_HomePage);
                // Benefits with no entry in the map keep whatever TeaserImages the repository gave
                // them.
                benefits.ForEach(b =>
                {
                    if (benefitsAttachments.ContainsKey(b.Id))
                        b.TeaserImages = benefitsAttachments[b.Id].Select(x => new AttachmentMobileView(x));
                });

                // Each offer is localized and linked to its tags through the cached benefitTags
                // view.
                benefitsView.Benefits = benefits.Select(x => new BenefitOfferMobile(x, language, benefitTags));
            }
            else
            {
                // The guest branch mirrors the client branch, but calls GetGuestBenefits with no
                // client context.
                var benefits = (await _benefitRepository.GetGuestBenefits(parameters, language))
                                                        .Where(x => !x.IsNotWorbBrirero)
                                                        .ToList();
                var benefitsAttachments = await GetBenefitsAttachments(benefits.Select(b => b.Id),
                                                                       language,
                                                                       AttachmentCategory.Benefit_Attachment_HomePage);
                benefits.ForEach(b =>
                {
                    if (benefitsAttachments.ContainsKey(b.Id))
                        b.TeaserImages = benefitsAttachments[b.Id].Select(x => new AttachmentMobileView(x));
                });

                benefitsView.Benefits = benefits.Select(x => new BenefitOfferMobile(x, language, benefitTags));
            }

            // GetCachedCarouselEntities can throw a gateway-access exception, which fails this
            // whole call. A null result is replaced with an empty banner list.
            var carouselEntities = await GetCachedCarouselEntities(CarouselType.Benefits_Banners);
            benefitsView.Banners = carouselEntities?.Select(x => new MobileCarouselEntity(x, language)) ?? new List<MobileCarouselEntity>();
            // Categories are the distinct category values among the returned benefits, named by
            // their enum identifier. For example, benefits in categories 2, 2 and 5 give two
            // entries, ids 2 and 5.
            benefitsView.Categories = benefitsView.Benefits.ToList()
                                                           .Select(b => (short)b.Category)
                                                           .Distinct()
                                                           .Select(v => new BenefitCategoryDetailsMobileView
                                                           {
                                                               Id = v,
                                                               Name = ((BenefitCategory)v).ToString()
                                                           });
            return benefitsView;
        }

        /// <summary>
        /// Returns featured benefits for a client or a guest, with home-page teaser images. The
        /// call is gated by the benefits gateway percentage.
        /// </summary>
        public async Task<BenefitFeaturedViewMobile> GetFeaturedBenefitsMobile(BenefitOfferParameters parameters, ServiceLanguage language, int? clientId)
        {
            // When GatewayValidationAccess returns false, the request is rejected before any
            // repository work happens.
            if (!GatewayValidationAccess(_appSettings.GatewayPercentageAccess.BenefitsAccess))
            {
                throw new KSAException(KSAExceptionCode.GatwayAccess.BenefitValidation);
            }
            var benefitsView = new BenefitFeaturedViewMobile();

            if (clientId != null)
            {
                // The same IsNotWorbBrirero exclusion as the offers list, written as a comparison
                // with false.
                var benefits = (await _benefitRepository.GetFeaturedBenefitsMobile(parameters, language, clientId.Value)).Where(x => x.IsNotWorbBrirero == false)
                                                                                                                 .ToList();

                var benefitsAttachments = await GetBenefitsAttachments(benefits.Select(b => b.Id), language, AttachmentCategory.Benefit_Attachment_HomePage);

                benefits.ForEach(b =>
                {
                    if (benefitsAttachments.ContainsKey(b.Id))
                        b.TeaserImages = benefitsAttachments[b.Id].Select(x => new AttachmentMobileView(x));
                });					

                benefitsView.Benefits = benefits.Select(x => new BenefitFeaturedMobile(x, language));
            }
            else
            {
                var benefits = (await _benefitRepository.GetFeaturedGuestBenefitsMobile(parameters, language)).Where(x => x.IsNotWorbBrirero == false)
                                                                                                        .ToList();

                var benefitsAttachments = await GetBenefitsAttachments(benefits.Select(b => b.Id), language, AttachmentCategory.Benefit_Attachment_HomePage);
                
                benefits.ForEach(b =>
                {
                    if (benefitsAttachments.ContainsKey(b.Id))
                        b.TeaserImages = benefitsAttachments[b.Id].Select(x => new AttachmentMobileView(x));
                });		

                benefitsView.Benefits = benefits.Select(x => new BenefitFeaturedMobile(x, language));
            }
            return benefitsView;
        }

        /// <summary>
        /// Returns shop benefits with teaser images. Guests see only benefits explicitly marked
        /// IsShownToGuests, and clients get the repository result unfiltered.
        /// </summary>
        public async Task<BenefitFeaturedViewMobile> GetShopBenefits(ShopBenefitParameters parameters, ServiceLanguage language, int? clientId)
        {
            var benefitsView = new BenefitFeaturedViewMobile();
            
            if (clientId == null)
            {
                // The comparison with true keeps only benefits whose flag is true.
                var benefits = (await _benefitRepository.GetShopBenefitsMobile(parameters, language)).Where(b => b.IsShownToGuests == true).ToList();
                var benefitsAttachments = await GetBenefitsAttachments(benefits.Select(b => b.Id), language, AttachmentCategory.Benefit_Attachment_HomePage);

                benefits.ForEach(b =>
                {
                    if (benefitsAttachments.ContainsKey(b.Id))
                        b.TeaserImages = benefitsAttachments[b.Id].Select(x => new AttachmentMobileView(x));
                });

				// The guest branch returns here, so the final return is reached only from the
				// client branch.
				benefitsView.Benefits = benefits.Select(x => new BenefitFeaturedMobile(x, language));
				return benefitsView;
			}
			else
			{
				// The client overload of GetShopBenefitsMobile is used, and this method applies no
				// further filter.
				var benefits = (await _benefitRepository.GetShopBenefitsMobile(parameters, language, clientId.Value)).ToList();
				var benefitsAttachments = await GetBenefitsAttachments(benefits.Select(b => b.Id), language, AttachmentCategory.Benefit_Attachment_HomePage);

				benefits.ForEach(b =>
				{
					if (benefitsAttachments.ContainsKey(b.Id))
						b.TeaserImages = benefitsAttachments[b.Id].Select(x => new AttachmentMobileView(x));
				});

				benefitsView.Benefits = benefits.Select(x => new BenefitFeaturedMobile(x, language));
			}

            return benefitsView;
        }

        /// <summary>
        /// Loads a client's redemption history and localizes each entry's title in place before
        /// wrapping the list.
        /// </summary>
        public async Task<RedeemedBenefitsHistoryMobile> GetRedeemedBenefitsMobile(int clientId, ServiceLanguage language, ExtendedWebParameters parameters)
        {
            var redeemedBenefitseview = await _benefitRepository.GetRedeemedBenefitsMobile(clientId, parameters);
            foreach (var benefit in redeemedBenefitseview)
            {
                // SetTitle mutates each view item for the requested language, so the wrapper
                // receives already-localized items.
                benefit.SetTitle(language);
            }
            return new RedeemedBenefitsHistoryMobile(redeemedBenefitseview);
        }

        /// <summary>
        /// Returns the mobile detail view for one benefit. The language-specific view is cached,
        /// and QuantityRemaining is then adjusted per client according to status, plan, event
        /// availability and coin balance.
        /// </summary>
        public async Task<BenefitDetailsMobile> GetMobileDetails(int benefitId, ServiceLanguage language, int? clientId)
        {
            // The key combines id and language, so each language has its own cached copy.
            var key = BENEFIT_BY_ID_KEY + benefitId.ToString() + language.ToString();
            var benefitDetails = await _memoryCache.GetOrCreateAsync(key,
                async entry =>
                {
                    entry.AbsoluteExpirationRelativeToNow = System.TimeSpan.FromDays(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                    entry.SetSlidingExpiration(System.TimeSpan.FromDays(_appSettings.General.cachingSlidingExpirationDays));
                    var benefitDetailsView = await _benefitRepository.GetMobileDetails(benefitId);
                    // A missing benefit raises BenefitDetailsView_BenefiNotExist from inside the
                    // cache factory, so the caller gets that exception.
                    if (benefitDetailsView == null)
                        throw new KSAException(KSAExceptionCode.Benefit.BenefitDetailsView_BenefiNotExist);
                    var benefit = new BenefitDetailsMobile(benefitDetailsView, language);
                    var attachments = await _attachmentRepository.GetBenefitImages(benefitId, language);
                    benefit.AssignAttachments(attachments, language);

                    return benefit;
                });

            // Per-client adjustments are made on the result of Clone rather than on the instance
            // held in the cache, which other callers share.
            var benefitDetailsCloned = (BenefitDetailsMobile)benefitDetails.Clone();

            if (clientId != null)
            {
                // A signed-in client must exist and be in GracePeriod or posponed_activation. Any
                // other status makes the whole request fail with
                // GracePeriod_BenefitValidation_NotInGracePeriod.
                var client = await _clientService.GetMobileProfile(clientId);
                if (client == null)
                    throw new KSAException(KSAExceptionCode.Client.InvalidUserId);
                if (client.Status != ClientStatus.GracePeriod && client.Status != ClientStatus.posponed_activation)
                    throw new KSAException(KSAExceptionCode.Huawei.GracePeriod_BenefitValidation_NotInGracePeriod);

                // The Huawei offering query takes the number without its country code, and the
                // OfferingId it returns identifies the primary plan. When no plan matches, no
                // adjustment is made.
                var clientBalance = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(client.PhoneNumber.RemoveCountryCode());
                var primaryPlan = await _planRepository.Get(clientBalance.OfferingId);

                if (primaryPlan != null)
                {
                    // Only junior or Blue plans are checked, and each of the two checks below can
                    // independently set QuantityRemaining to 0.
                    if (primaryPlan.IsJuniorPlan || primaryPlan.IsBlue)
                    {
                        // The WBK service gets the full phone number. A null result leaves the
                        // quantity untouched, while an explicit unavailable result zeroes it.
                        var result = await _wbkService.GetAvailableEvent(client.PhoneNumber);

                        if (result != null && !result.IsAvailable)
                        {
                            benefitDetailsCloned.QuantityRemaining = 0;
                        }

                        var balance = await _accountHuaweiService.queryBlueGigaCoin(new QueryBalanceRequest { PhoneNumber = client.PhoneNumber });
                        
                        // For example, a balance of 0 zeroes the remaining quantity even when the
                        // WBK event is available.
                        if (balance < 1)
                        {
                            benefitDetailsCloned.QuantityRemaining = 0;
                        }
                    }
                }
            }
           
            return benefitDetailsCloned;
        }

        /// <summary>
        /// Soft-deletes a benefit by setting IsDeleted. Its rows are physically removed later by
        /// DeleteBenefitsJob.
        /// </summary>
        public async Task Delete(int id)
        {
            var benefit = await _benefitRepository.Find(id);
            // An unknown id raises BenefitDetailsView_BenefiNotExist before any transaction is
            // opened.
            if (benefit == null)
                throw new KSAException(KSAExceptionCode.Benefit.BenefitDetailsView_BenefiNotExist);

            using (var transactionSession = new TransactionSession(_services))
            {
                var uow = transactionSession.UnitOfWork;
                uow.Begin(IsolationLevel.Serializable);
                try
                {
                    benefit.IsDeleted = true;
                    await _benefitRepository.Update(benefit);
                    uow.Commit();
                }
                catch (Exception e)
                {
                     // The error is logged before rollback, and the exception is then rethrown to
                     // the caller.
                     _logger.LogError(e, "Exception occurred when deleting benefit: ");
                    uow.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Purges every soft-deleted benefit, one at a time. Tags, redeemed records and attachments
        /// are deleted before the benefit row itself.
        /// </summary>
        public async Task DeleteBenefitsJob()
        {
            var result = await _benefitRepository.GetAllSoftDeleted();
            
            // A null or empty result means there is nothing to purge.
            if (result != null && result.Any())
            {
                // Each delete is awaited in order and no transaction is used. If one step throws,
                // the loop stops, and the benefits already processed stay deleted.
                foreach (var benefitDb in result)
                {
                    await _benefitTagRepository.DeleteAllFromBenefit(benefitDb.Id);
                    await _redeemedBenefitRepository.DeleteByBenefit(benefitDb.Id);
                    await _attachmentRepository.DeleteByBenefitId(benefitDb.Id);
                    await _benefitRepository.Delete(benefitDb);
                }
            }
        }

        /// <summary>
        /// Maps every active benefit to a BenefitDTO and wraps the mapped sequence in a
        /// BaseListResponse.
        /// </summary>
        public async Task<BaseListResponse<BenefitDTO>> GetAllActiveBenfits()
        {
            var response = (await _benefitRepository.GetAllActive())
                                                    .Select(x => new BenefitDTO(x));

            return new BaseListResponse<BenefitDTO>(response);
        }

        /// <summary>
        /// Groups the attachments of one category and language by benefit id, using a single
        /// repository query. The ids must be distinct, because Dictionary.Add throws on a repeated
        /// key.
        /// </summary>
        private async Task<Dictionary<int, List<AttachmentModel>>> GetBenefitsAttachments(IEnumerable<int> benefitIds, ServiceLanguage language, AttachmentCategory category = AttachmentCategory.Benefit_Attachment_HomePage)
        {
            var benefitsAttachments = new Dictionary<int, List<AttachmentModel>>();

            // With no ids, or with no matching attachments, the result is an empty dictionary, and
            // callers' ContainsKey checks then skip every benefit.
            if (!benefitIds.Any())
                return benefitsAttachments;

            var attachments = (await _attachmentRepository.GetAttachmentByBenefits(benefitIds,
                                                                                    category,
                                                                                    language)).ToList();
            if (!attachments.Any())
                return benefitsAttachments;

            // Otherwise every requested id gets a key. For example, ids 3 and 7 with attachments
            // only for 3 give 3 mapped to its models and 7 mapped to an empty list.
            foreach (var benefitId in benefitIds)
            {
                var benefitAttachments = attachments.Where(a => a.BenefitId == benefitId)
                                                    ?.Select(ba => new AttachmentModel(ba));

                benefitsAttachments.Add(benefitId, benefitAttachments.Any()
                                                      ? benefitAttachments.ToList()
                                                      : new List<AttachmentModel>());
            }

            return benefitsAttachments;
        }

        /// <summary>
        /// Returns the active carousel entities of one type, cached per type. It is public and also
        /// used by GetBenefitOffersMobile for banners.
        /// </summary>
        public async Task<IEnumerable<CarouselEntity>> GetCachedCarouselEntities(CarouselType type)
        {
            // When GatewayValidationAccess returns false, CarouselValidation is thrown, and
            // callers such as GetBenefitOffersMobile fail with it.
            if (!GatewayValidationAccess(_appSettings.GatewayPercentageAccess.CarouselAccess))
            {
                throw new KSAException(KSAExceptionCode.GatwayAccess.CarouselValidation);
            }
            var cacheKey = CAROUSEL_ENTITY_KEY + type.ToString();
            return await _memoryCache.GetOrCreateAsync(cacheKey,
                                                       async entry =>
                                                       {
                                                           // Carousel entries use the same day-based absolute
                                                           // and sliding expirations as the tag and detail
                                                           // entries.
                                                           entry.AbsoluteExpirationRelativeToNow = System.TimeSpan.FromDays(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                                                           entry.SetSlidingExpiration(System.TimeSpan.FromDays(_appSettings.General.cachingSlidingExpirationDays));

                                                           return await _carouselRepository.GetActive(type);
                                                       });
        }
    }
}

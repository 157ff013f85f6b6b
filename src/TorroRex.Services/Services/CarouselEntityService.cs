/*
 * Manages carousel entries, each with an English and an Arabic image, for admin editing and mobile
 * display. Writes run inside a TransactionSession unit of work: an entry is saved, and the
 * uploaded image attachments it uses are linked to it by setting their CarouselEntityId. Mobile
 * reads of active entries are cached per carousel type in the memory cache inherited from the base
 * service. Create, update and delete each clear the cache keys listed in
 * AppConstants.ALL_Carousel_CACHE_KEY afterwards.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.CarouselModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Constants;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class CarouselEntityService : BaseHuaweiService, ICarouselEntityService
    {
        private readonly ICarouselEntityRepository _carouselEntityRepository;
        private readonly IAttachmentService _attachmentService;
        /// <summary>
        /// Used only for reads made before or outside a transaction; writes go through the unit of
        /// work's own AttachmentRepository.
        /// </summary>
        private readonly IAttachmentRepository _attachmentRepository;
        private readonly IBenefitRepository _benefitRepository;

        /// <summary>
        /// Prefix of the per-type cache key in GetActive; for CarouselType.MobileCampaign the key
        /// becomes "Carousel:carousel-mobile-entity#MobileCampaign", because concatenation uses the
        /// enum name.
        /// </summary>
        private const string CAROUSEL_ENTITY_KEY = "Carousel:carousel-mobile-entity#";

        public CarouselEntityService(IServiceProvider serviceProvider, IMemoryCache memoryCache,
            IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, memoryCache, httpContextAccessor)
        {
            _carouselEntityRepository = serviceProvider.GetCarouselEntityRepository();
            _attachmentService = serviceProvider.GetAttachmentService();
            _attachmentRepository = serviceProvider.GetAttachmentRepository();
            _benefitRepository = serviceProvider.GetBenefitRepository();
        }

        public async Task<BaseListResponse<CarouselEntityDetailsView>> AddCarousel(AddCarouselRequestDTO details, 
            int? addedBy)
        {
            var added = new List<CarouselEntityDetailsView>();

            // Each item gets its own transaction, so items committed earlier in the loop stay
            // saved if a later item throws.
            foreach (var ce in details.Carousel)
            {
                // Both image ids must be positive; a zero or negative id stops the whole request
                // at this item.
                if (ce.ArabicImageId <= 0 || ce.EnglishImageId <= 0)
                {
                    throw new KSAException(KSAExceptionCode.CarouselEntity.InvalidImageId);
                }

                // Items that already have an Id are rejected, since this path only inserts.
                if (ce.Id > 0)
                {
                    throw new KSAException(KSAExceptionCode.CarouselEntity.CreateOnly);
                }

                var entity = new CarouselEntity(ce, details.Type);

                // Both attachments are read before the transaction opens, and their URLs are
                // copied onto the new entity.
                var englishAttachment = await _attachmentRepository.Get(ce.EnglishImageId);
                var arabicAttachment = await _attachmentRepository.Get(ce.ArabicImageId);

                if (englishAttachment == null || arabicAttachment == null)
                    throw new KSAException(KSAExceptionCode.General.InvalidParameters_MissingData);

                entity.ImageUrlEn = englishAttachment.FileUrl;
                entity.ImageUrlAr = arabicAttachment.FileUrl;

                using (var transactionSession = new TransactionSession(_services))
                {
                    var uow = transactionSession.UnitOfWork;
                    uow.Begin(System.Data.IsolationLevel.ReadCommitted);

                    try
                    {
                        // The entity must be inserted first because its generated Id is what the
                        // two attachments are linked to.
                        var addedCarouselEntity = await uow.CarouselEntityRepository.Add(entity, addedBy);
                        englishAttachment.CarouselEntityId = addedCarouselEntity.Id;
                        arabicAttachment.CarouselEntityId = addedCarouselEntity.Id;

                        var englishAttachmentUpdate = uow.AttachmentRepository.Update(englishAttachment);
                        var arabicAttachmentUpdate = uow.AttachmentRepository.Update(arabicAttachment);

                        // Both attachment updates run together on the same unit of work, and the
                        // commit waits for both.
                        await Task.WhenAll(englishAttachmentUpdate, arabicAttachmentUpdate);

                        uow.Commit();

                        added.Add(new CarouselEntityDetailsView(addedCarouselEntity));
                    }
                    catch (Exception)
                    {
                        uow.Rollback();
                        throw;
                    }
                }
            }

            // The cache is cleared only once every item has been saved.
            ClearCache(AppConstants.ALL_Carousel_CACHE_KEY);
            return new BaseListResponse<CarouselEntityDetailsView>(added);
        }


        public async Task<BaseListResponse<CarouselListViewEntity>> GetAll(CarouselParameters parameters)
        {
            // A null repository result becomes an empty list rather than a null payload.
            var entities = (await _carouselEntityRepository.GetAllFiltered(parameters))?.Select(x =>
                new CarouselListViewEntity(x));

            return new BaseListResponse<CarouselListViewEntity>(entities ?? new List<CarouselListViewEntity>());
        }

        public async Task<BaseListResponse<MobileCarouselEntity>> GetActive(CarouselType type, ServiceLanguage language)
        {
            // Callers that do not pass the gateway access check configured by CarouselAccess are
            // refused before the cache is touched.
            if (!GatewayValidationAccess(_appSettings.GatewayPercentageAccess.CarouselAccess))
            {
                throw new KSAException(KSAExceptionCode.GatwayAccess.NOT_Allow_Access);
            }

            var key = CAROUSEL_ENTITY_KEY + type;
            // The cache holds the raw repository entities for each type, so one entry serves both
            // languages. The language is applied after retrieval, and the list is sorted newest Id
            // first.
            var entities = (await _cache.GetOrCreateAsync(key, async entry =>
            {
                // The entry expires after the absolute day count from settings, and earlier if it
                // goes unread for the sliding day count.
                entry.AbsoluteExpirationRelativeToNow =
                    TimeSpan.FromDays(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_appSettings.General.cachingSlidingExpirationDays));
                return await _carouselEntityRepository.GetActive(type);
            }))?.Select(x => new MobileCarouselEntity(x, language)).OrderByDescending(x =>
                x.Id).ToList();

            return new BaseListResponse<MobileCarouselEntity>(entities ?? new List<MobileCarouselEntity>());
        }

        public async Task<CarouselEntityDetailsView> Update(CarouselEntityEdit newDetails, int? modifiedBy)
        {
            // The existence check happens before any transaction, so NotFound reaches the caller
            // unwrapped.
            var foundEntity = await _carouselEntityRepository.Get(newDetails.Id);
            if (foundEntity == null)
            {
                throw new KSAException(KSAExceptionCode.CarouselEntity.NotFound);
            }

            var entity = new CarouselEntity(newDetails);

            using (var transactionSession = new TransactionSession(_services))
            {
                var uow = transactionSession.UnitOfWork;
                uow.Begin(System.Data.IsolationLevel.ReadCommitted);

                try
                {
                    var updateTasks = new List<Task>();

                    // An image is replaced only when a positive id differs from the stored one.
                    // For example, an ArabicImageId of 0, or the current id, keeps the existing
                    // Arabic URL.
                    if (newDetails.ArabicImageId > 0 && newDetails.ArabicImageId != foundEntity.ImageIdAr)
                    {
                        // The id is first checked through the non-transactional repository, giving
                        // a specific ImageNotFound error.
                        var attachment = await _attachmentRepository.Get(newDetails.ArabicImageId);

                        if (attachment == null)
                        {
                            throw new KSAException(KSAExceptionCode.CarouselEntity.ImageNotFound);
                        }

                        // Existing Arabic banner attachments of this entry are detached inside the
                        // same unit of work, so a rollback restores them.
                        await _attachmentService.DetachCarouselEntityAttachments(entity.Id, ServiceLanguage.Arabic,
                            AttachmentCategory.bannerImage, uow);

                        // The attachment is read again through the unit of work, so the changed
                        // copy is the one written in this transaction.
                        var AttachmentArEn = await uow.AttachmentRepository.Get(newDetails.ArabicImageId);

                        if (AttachmentArEn == null)
                            throw new KSAException(KSAExceptionCode.General.InvalidParameters_MissingData);

                        AttachmentArEn.FileLanguage = ServiceLanguage.Arabic;
                        AttachmentArEn.CarouselEntityId = entity.Id;
                        entity.ImageUrlAr = AttachmentArEn.FileUrl;

                        updateTasks.Add(uow.AttachmentRepository.Update(AttachmentArEn));
                    }
                    else
                    {
                        entity.ImageUrlAr = foundEntity.ImageUrlAr;
                    }

                    // Same rules as the Arabic branch, applied to the English image.
                    if (newDetails.EnglishImageId > 0 && newDetails.EnglishImageId != foundEntity.ImageIdEn)
                    {
                        var attachment = await _attachmentRepository.Get(newDetails.EnglishImageId);

                        if (attachment == null)
                        {
                            throw new KSAException(KSAExceptionCode.CarouselEntity.ImageNotFound);
                        }

                        await _attachmentService.DetachCarouselEntityAttachments(entity.Id, ServiceLanguage.English,
                            AttachmentCategory.bannerImage, uow);


                        var AttachmentEn = await uow.AttachmentRepository.Get(newDetails.EnglishImageId);

                        if (AttachmentEn == null)
                            throw new KSAException(KSAExceptionCode.General.InvalidParameters_MissingData);

                        AttachmentEn.FileLanguage = ServiceLanguage.English;
                        AttachmentEn.CarouselEntityId = entity.Id;
                        entity.ImageUrlEn = AttachmentEn.FileUrl;

                        updateTasks.Add(uow.AttachmentRepository.Update(AttachmentEn));
                    }
                    else
                    {
                        entity.ImageUrlEn = foundEntity.ImageUrlEn;
                    }

                    // The entry update is queued with any attachment updates, and all are awaited
                    // before committing.
                    updateTasks.Add(uow.CarouselEntityRepository.Update(entity, modifiedBy));
                    await Task.WhenAll(updateTasks);

                    uow.Commit();


                    ClearCache(AppConstants.ALL_Carousel_CACHE_KEY);

                    return new CarouselEntityDetailsView(entity);
                }
                catch (Exception ex)
                {
                    uow.Rollback();
                    throw new KSAException(KSAExceptionCode.CarouselEntity.ErrorUpdateCarouselEntity, ex.Message,
                        false);
                }
            }
        }

        /// <summary>
        /// Removes each non-null key and blocks the calling thread for 100 ms after each one, so a
        /// list of three keys adds about 300 ms.
        /// </summary>
        private void ClearCache(List<string> removeList)
        {
            foreach (var item in removeList)
            {
                if (item != null)
                {
                    _cache.Remove(item);
                    Thread.Sleep(100);
                }
            }
        }

        public async Task<TotalsBase> GetCarouselTotals(CarouselParameters parameters)
        {
            return await _carouselEntityRepository.GetCarouselTotals(parameters);
        }

        public async Task Delete(int id)
        {
            // Ids of zero or below are reported as NotFound without a repository call.
            if (id <= 0)
            {
                throw new KSAException(KSAExceptionCode.CarouselEntity.NotFound);
            }

            // Only the Id is set on the entity passed for deletion.
            await _carouselEntityRepository.Delete(new CarouselEntity {Id = id});
            ClearCache(AppConstants.ALL_Carousel_CACHE_KEY);
        }

        public async Task<CarouselEntityDetailsView> Get(int id)
        {
            var entity = await _carouselEntityRepository.Get(id);

            if (entity == null)
            {
                throw new KSAException(KSAExceptionCode.CarouselEntity.NotFound);
            }

            return new CarouselEntityDetailsView(entity);
        }

        public async Task<BaseListResponse<ReferencedObjectDto>> GetReferencedObjects(CarouselType type)
        {
            // Only MobileCampaign carousels reference other objects, namely active benefits; every
            // other type gets an empty list.
            if (type == CarouselType.MobileCampaign)
            {
                var benefits = await _benefitRepository.GetAllActive();

                return new BaseListResponse<ReferencedObjectDto>(benefits.Select(b =>
                    new ReferencedObjectDto {Id = b.Id, NameEN = b.NameEN, NameAR = b.NameAR}));
            }

            return new BaseListResponse<ReferencedObjectDto>();
        }

        public BaseListResponse<CarouselTypeDto> GetTypes()
        {
            // Cast<short> unboxes each enum value, which works only while CarouselType's
            // underlying type is short; otherwise it throws InvalidCastException. Each value
            // yields its numeric Id and its declared name.
            return new BaseListResponse<CarouselTypeDto>(Enum.GetValues(typeof(CarouselType)).Cast<short>().Select(
                e => new CarouselTypeDto
                {
                    Id = e,
                    Name = Enum.GetName(typeof(CarouselType), e)
                }));
        }
    }
}

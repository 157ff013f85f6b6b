/*
 * Manages entertainment records that each carry six image attachments: English and Arabic versions
 * of a main, a details and a home image. It creates, updates, deletes and reads these records, and
 * gives clients views of them in one language. Create checks that all six attachments exist before
 * inserting the record, then links each attachment to the new record's Id. Update runs inside a
 * transaction session, replaces only the images whose id changed, and copies the text fields.
 * Client reads share one in-memory cache entry of active entertainments, and every successful
 * Create, Update or Delete removes that entry so the next read reloads it.
 */
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// Entertainment API service.
    /// </summary>
    /// 
    /// <seealso cref="BaseService" />
    /// <seealso cref="IEntertainmentService" />
    public class EntertainmentService : BaseService, IEntertainmentService
    {
        /// <summary>
        /// Repository for entertainment rows, used for writes outside a unit of work and for all
        /// reads that bypass the cache.
        /// </summary>
        private readonly IEntertainmentRepository _entertainmentRepository;
        /// <summary>
        /// Attachment repository used outside any unit of work: Create reads and links attachments
        /// through it, and Update uses it only to check that a new attachment exists.
        /// </summary>
        private readonly IAttachmentRepository _attachmentRepository;
        /// <summary>
        /// Attachment service that Update calls with the active unit of work whenever an image is
        /// replaced.
        /// </summary>
        private readonly IAttachmentService _attachmentService;
        /// <summary>
        /// Single cache key holding the list of all active entertainments.
        /// GetCachedActiveEntertainments reads it, and Create, Update and Delete remove it after
        /// writing.
        /// </summary>
        private const string ENTERTAINMENT_KEY = "Entertainment:entertainment-all#";

        /// <summary>
        /// Initializes a new instance of the <see cref="EntertainmentService"/> class.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        public EntertainmentService(
            IServiceProvider serviceProvider,
            IMemoryCache memoryCache
            ) : base(serviceProvider, memoryCache)
        {
            // Dependencies are resolved once per instance from _services, which the base class
            // provides from the injected service provider.
            _entertainmentRepository = _services.GetEntertainmentRepository();
            _attachmentRepository = _services.GetAttachmentRepository();
            _attachmentService = _services.GetAttachmentService();
        }

        /// <summary>
        /// Create a <seealso cref="Entertainment"/>.
        /// </summary>
        /// <param name="entertainment">Entertainment details.</param>
        /// <returns>A <seealso cref="EntertainmentDTO"/> object containing the added Entertainment.</returns>
        /// <exception cref="KSAException"></exception>
        public async Task<EntertainmentDTO> Create(EntertainmentRequest entertainment)
        {
            // A null request is rejected before any attachment lookup or write.
            if (entertainment == null)
                throw new KSAException(KSAExceptionCode.General.NoDataProvided);

            // An id of zero or less skips the lookup and yields null. The check below turns that
            // null into AttachmentNotFound, so all six images must be supplied and must exist.
            Attachment englishAttachment = entertainment.ImageIdEn > 0
                ? await _attachmentRepository.GetAttachment(entertainment.ImageIdEn)
                : null;

            Attachment arabicAttachment = entertainment.ImageIdAr > 0
                ? await _attachmentRepository.GetAttachment(entertainment.ImageIdAr)
                : null;

            Attachment detailsEnglishAttachment = entertainment.DetailsImageIdEn > 0
                ? await _attachmentRepository.GetAttachment(entertainment.DetailsImageIdEn)
                : null;

            Attachment detailsArabicAttachment = entertainment.DetailsImageIdEn > 0
                ? await _attachmentRepository.GetAttachment(entertainment.DetailsImageIdAr)
                : null;


            Attachment profileEnglishAttachment = entertainment.HomeImageIdEn > 0
                ? await _attachmentRepository.GetAttachment(entertainment.HomeImageIdEn)
                : null;

            Attachment profileArabicAttachment = entertainment.HomeImageIdAr > 0
                ? await _attachmentRepository.GetAttachment(entertainment.HomeImageIdAr)
                : null;


            // Any missing attachment stops Create here, before anything is written. For example, a
            // request with HomeImageIdAr = 0 or an id with no stored attachment throws
            // AttachmentNotFound and adds no record.
            if (englishAttachment == null
                || arabicAttachment == null
                || detailsEnglishAttachment == null
                || detailsArabicAttachment == null
                || profileEnglishAttachment == null
                || profileArabicAttachment == null)
            {
                throw new KSAException(KSAExceptionCode.General.AttachmentNotFound);
            }

            // AddedDate is stored in UTC. Each image URL is copied from its attachment's FileUrl,
            // so the record holds the URLs alongside the attachment ids.
            Entertainment addedEntertainment = await _entertainmentRepository.Add(new Entertainment
            {
                NameEN = entertainment.NameEN,
                NameAR = entertainment.NameAR,
                Price = entertainment.Price,
                ValidityPeriodAR = entertainment.ValidityPeriodAR,
                ValidityPeriodEN = entertainment.ValidityPeriodEN,
                DetailsAR = entertainment.DetailsAR,
                DetailsEN = entertainment.DetailsEN,
                SubscribeURL = entertainment.SubscribeURL,
                AddedDate = DateTime.UtcNow,
                IsActive = entertainment.IsActive,
                ImageIdAr = entertainment.ImageIdAr,
                ImageIdEn = entertainment.ImageIdEn,
                DetailsImageIdAr = entertainment.DetailsImageIdAr,
                DetailsImageIdEn = entertainment.DetailsImageIdEn,
                ImageUrlAr = arabicAttachment.FileUrl,
                ImageUrlEn = englishAttachment.FileUrl,
                DetailsImageUrlAr = detailsArabicAttachment.FileUrl,
                DetailsImageUrlEn = detailsEnglishAttachment.FileUrl,
                EntertainmentType = entertainment.Type,
                HomeImageIdAr = entertainment.HomeImageIdAr,
                HomeImageIdEn = entertainment.HomeImageIdEn,
                HomeImageUrlAr = profileArabicAttachment.FileUrl,
                HomeImageUrlEn = profileEnglishAttachment.FileUrl
            });

            // Linking has to wait until after Add, because the new record's Id is only known once
            // the repository returns the inserted entity.
            englishAttachment.EntertainmenteId = addedEntertainment.Id;
            arabicAttachment.EntertainmenteId = addedEntertainment.Id;
            detailsEnglishAttachment.EntertainmenteId = addedEntertainment.Id;
            detailsArabicAttachment.EntertainmenteId = addedEntertainment.Id;
            profileArabicAttachment.EntertainmenteId = addedEntertainment.Id;
            profileEnglishAttachment.EntertainmenteId = addedEntertainment.Id;

            // These six updates run one after another, each awaited, as separate repository calls
            // with no unit of work. An exception partway leaves the added record and any earlier
            // updates in place.
            await _attachmentRepository.Update(englishAttachment);
            await _attachmentRepository.Update(arabicAttachment);
            await _attachmentRepository.Update(detailsEnglishAttachment);
            await _attachmentRepository.Update(detailsArabicAttachment);
            await _attachmentRepository.Update(profileEnglishAttachment);
            await _attachmentRepository.Update(profileArabicAttachment);

            // Errors from removing the cache entry are swallowed, so a cache problem cannot fail a
            // create that is already stored.
            try { _cache.Remove(ENTERTAINMENT_KEY); } catch {}

            return new EntertainmentDTO(addedEntertainment);
        }

        /// <summary>
        /// Update a <seealso cref="Entertainment"/>.
        /// </summary>
        /// <param name="newEntertainment">Entertainment details.</param>
        /// <returns>A <seealso cref="Task"/> object.</returns>
        /// <exception cref="KSAException"></exception>
        public async Task Update(EntertainmentRequest newEntertainment)
        {

            // Both the null check and the lookup below throw before the transaction starts, so
            // these errors keep their own codes instead of being wrapped as UpdateFailed.
            if (newEntertainment == null)
                throw new KSAException(KSAExceptionCode.General.NoDataProvided);

            // A missing record throws NotFound. The loaded entity is then changed field by field
            // and saved through the unit of work.
            Entertainment oldEntertainment = await _entertainmentRepository.Find(newEntertainment.Id)
                ?? throw new KSAException(KSAExceptionCode.Entertainment.NotFound);


            // The session is built from _services and provides the unit of work. The using block
            // disposes it on both the commit path and the rollback path.
            using (TransactionSession transactionSession = new TransactionSession(_services))
            {
                UnitOfWork uow = transactionSession.UnitOfWork;
                // Begin must come before any uow repository call, so that every write below is
                // covered by Commit or Rollback.
                uow.Begin();

                try
                {
                    // Update tasks are collected here and awaited together just before Commit.
                    List<Task> updateTasks = new List<Task>();

                    //Set Attachment Language
                    if (newEntertainment.ImageIdEn > 0
                        && newEntertainment.ImageIdEn != oldEntertainment.ImageIdEn)
                    {
                        // An image is replaced only when the requested id is positive and differs
                        // from the stored one. For example, with 12 stored, a request of 12 or 0
                        // leaves the English main image untouched, while 15 checks that attachment
                        // 15 exists.
                        var newEnAttachment = await _attachmentRepository.Get(newEntertainment.ImageIdEn);

                        if (newEnAttachment == null)
                        {
                            throw new KSAException(KSAExceptionCode.General.AttachmentNotFound);
                        }

                        // The attachment service receives the entertainment id, the language, the
                        // category and the unit of work, so whatever it writes joins this
                        // transaction.
                        var oldEnAttachment = await _attachmentService.DetachEntertainmentAttachments(oldEntertainment.Id, ServiceLanguage.English, AttachmentCategory.EntertainmentEnImage, uow);

                        // The attachment is fetched again through the unit of work, so the entity
                        // changed below is the one that unit of work updates.
                        Attachment attachment = await uow.AttachmentRepository.Get(newEntertainment.ImageIdEn);

                        if (attachment == null)
                            throw new KSAException(KSAExceptionCode.General.AttachmentNotFound);

                        // The attachment gets its language and owner set, and the record takes its
                        // id and URL from it so both stay consistent.
                        attachment.FileLanguage = ServiceLanguage.English;
                        attachment.EntertainmenteId = oldEntertainment.Id;

                        oldEntertainment.ImageUrlEn = attachment.FileUrl;
                        oldEntertainment.ImageIdEn = attachment.Id;
                        // The update is queued but not awaited here. It completes in the
                        // Task.WhenAll call before Commit.
                        updateTasks.Add(uow.AttachmentRepository.Update(attachment));
                    }

                    if (newEntertainment.ImageIdAr > 0
                        && newEntertainment.ImageIdAr != oldEntertainment.ImageIdAr)
                    {
                        // These are the same steps for the Arabic main image: existence check,
                        // attachment service call, re-fetch through the unit of work, then linking
                        // and copying the URL.
                        var newEnAttachment = await _attachmentRepository.Get(newEntertainment.ImageIdAr);

                        if (newEnAttachment == null)
                        {
                            throw new KSAException(KSAExceptionCode.General.AttachmentNotFound);
                        }

                        var oldArAttachment = await _attachmentService.DetachEntertainmentAttachments(oldEntertainment.Id, ServiceLanguage.Arabic, AttachmentCategory.EntertainmentEnImage, uow);

                        Attachment attachment = await uow.AttachmentRepository.Get(newEntertainment.ImageIdAr);

                        if (attachment == null)
                            throw new KSAException(KSAExceptionCode.General.AttachmentNotFound);

                        attachment.FileLanguage = ServiceLanguage.Arabic;
                        attachment.EntertainmenteId = oldEntertainment.Id;

                        oldEntertainment.ImageUrlAr = attachment.FileUrl;
                        oldEntertainment.ImageIdAr = attachment.Id;
                        updateTasks.Add(uow.AttachmentRepository.Update(attachment));
                    }

                    //Update EnDetailsImage, ArDetailsImage
                    //Set Attachment Language
                    if (newEntertainment.DetailsImageIdEn > 0
                        && newEntertainment.DetailsImageIdEn != oldEntertainment.DetailsImageIdEn)
                    {
                        // These are the same steps for the English details image. They run only
                        // when a positive DetailsImageIdEn differs from the stored one.
                        var newEnDetailsAttachment = await _attachmentRepository.Get(newEntertainment.DetailsImageIdEn);

                        if (newEnDetailsAttachment == null)
                        {
                            throw new KSAException(KSAExceptionCode.General.AttachmentNotFound);
                        }

                        var oldEnDetailsAttachment = await _attachmentService.DetachEntertainmentAttachments(oldEntertainment.Id, ServiceLanguage.English, AttachmentCategory.EntertainmentDetailsEnglish, uow);

                        Attachment attachment = await uow.AttachmentRepository.Get(newEntertainment.DetailsImageIdEn);

                        if (attachment == null)
                            throw new KSAException(KSAExceptionCode.General.AttachmentNotFound);

                        attachment.FileLanguage = ServiceLanguage.English;
                        attachment.EntertainmenteId = oldEntertainment.Id;

                        oldEntertainment.DetailsImageUrlEn = attachment.FileUrl;
                        oldEntertainment.DetailsImageIdEn = attachment.Id;
                        updateTasks.Add(uow.AttachmentRepository.Update(attachment));
                    }

                    //Update EnDetailsImage, ArDetailsImage
                    if (newEntertainment.DetailsImageIdAr > 0
                        && newEntertainment.DetailsImageIdAr != oldEntertainment.DetailsImageIdAr)
                    {
                        // These are the same steps for the Arabic details image. It is set to
                        // Arabic and linked to this entertainment.
                        var newEnDetailsAttachment = await _attachmentRepository.Get(newEntertainment.DetailsImageIdAr);

                        if (newEnDetailsAttachment == null)
                        {
                            throw new KSAException(KSAExceptionCode.General.AttachmentNotFound);
                        }

                        var oldArDetailsAttachment = await _attachmentService.DetachEntertainmentAttachments(oldEntertainment.Id, ServiceLanguage.Arabic, AttachmentCategory.EntertainmentDetailsEnglish, uow);

                        Attachment attachment = await uow.AttachmentRepository.Get(newEntertainment.DetailsImageIdAr);

                        if (attachment == null)
                            throw new KSAException(KSAExceptionCode.General.AttachmentNotFound);

                        attachment.FileLanguage = ServiceLanguage.Arabic;
                        attachment.EntertainmenteId = oldEntertainment.Id;

                        oldEntertainment.DetailsImageUrlAr = attachment.FileUrl;
                        oldEntertainment.DetailsImageIdAr = attachment.Id;
                        updateTasks.Add(uow.AttachmentRepository.Update(attachment));
                    }

                    //Set Attachment Language
                    if (newEntertainment.HomeImageIdEn > 0
                        && newEntertainment.HomeImageIdEn != oldEntertainment.HomeImageIdEn)
                    {
                        // These are the same steps for the English home image. Its URL goes into
                        // HomeImageUrlEn.
                        var newEnDetailsAttachment = await _attachmentRepository.Get(newEntertainment.HomeImageIdEn);

                        if (newEnDetailsAttachment == null)
                        {
                            throw new KSAException(KSAExceptionCode.General.AttachmentNotFound);
                        }

                        var oldHomeEnAttachment = await _attachmentService.DetachEntertainmentAttachments(oldEntertainment.Id, ServiceLanguage.English, AttachmentCategory.EntertainmentHomeImageEn, uow);

                        Attachment attachment = await uow.AttachmentRepository.Get(newEntertainment.HomeImageIdEn);

                        if (attachment == null)
                            throw new KSAException(KSAExceptionCode.General.AttachmentNotFound);

                        attachment.FileLanguage = ServiceLanguage.English;
                        attachment.EntertainmenteId = oldEntertainment.Id;

                        oldEntertainment.HomeImageUrlEn = attachment.FileUrl;
                        oldEntertainment.HomeImageIdEn = attachment.Id;
                        updateTasks.Add(uow.AttachmentRepository.Update(attachment));
                    }

                    if (newEntertainment.HomeImageIdAr > 0
                        && newEntertainment.HomeImageIdAr != oldEntertainment.HomeImageIdAr)
                    {
                        // These are the same steps for the Arabic home image, which fills
                        // HomeImageIdAr and HomeImageUrlAr.
                        var newEnDetailsAttachment = await _attachmentRepository.Get(newEntertainment.HomeImageIdAr);

                        if (newEnDetailsAttachment == null)
                        {
                            throw new KSAException(KSAExceptionCode.General.AttachmentNotFound);
                        }

                        var oldHomeArAttachment = await _attachmentService.DetachEntertainmentAttachments(oldEntertainment.Id, ServiceLanguage.Arabic, AttachmentCategory.EntertainmentHomeImageEn, uow);

                        Attachment attachment = await uow.AttachmentRepository.Get(newEntertainment.HomeImageIdAr);

                        if (attachment == null)
                            throw new KSAException(KSAExceptionCode.General.AttachmentNotFound);

                        attachment.FileLanguage = ServiceLanguage.Arabic;
                        attachment.EntertainmenteId = oldEntertainment.Id;

                        oldEntertainment.HomeImageUrlAr = attachment.FileUrl;
                        oldEntertainment.HomeImageIdAr = attachment.Id;
                        updateTasks.Add(uow.AttachmentRepository.Update(attachment));
                    }


                    // The text fields, IsActive and the type are overwritten from the request
                    // without any check. Whatever the request carries, including null strings,
                    // replaces the stored values.
                    oldEntertainment.SubscribeURL = newEntertainment.SubscribeURL;
                    oldEntertainment.NameAR = newEntertainment.NameAR;
                    oldEntertainment.NameEN = newEntertainment.NameEN;
                    oldEntertainment.DetailsAR = newEntertainment.DetailsAR;
                    oldEntertainment.DetailsEN = newEntertainment.DetailsEN;
                    oldEntertainment.ValidityPeriodAR = newEntertainment.ValidityPeriodAR;
                    oldEntertainment.ValidityPeriodEN = newEntertainment.ValidityPeriodEN;
                    oldEntertainment.IsActive = newEntertainment.IsActive;
                    // The modification time is stamped in UTC, matching AddedDate in Create.
                    oldEntertainment.ModifiedDate = DateTime.UtcNow;
                    // A Price equal to its type's default, such as 0 for a number, keeps the
                    // stored price. For example, with 50 stored, a request price of 0 leaves 50
                    // and a request price of 30 stores 30.
                    oldEntertainment.Price = newEntertainment.Price != default ? newEntertainment.Price : oldEntertainment.Price;
                    oldEntertainment.EntertainmentType = newEntertainment.Type;
                    // The entertainment update is queued last, after all attachment updates.
                    updateTasks.Add(uow.EntertainmentRepository.Update(oldEntertainment));

                    // All queued updates are awaited together. A failure in any of them is raised
                    // here and goes to the catch block before Commit is reached.
                    await Task.WhenAll(updateTasks);

                    // Commit runs only after every queued update has completed without an
                    // exception.
                    uow.Commit();

                    // The cache entry is removed only after Commit, so a rolled-back update leaves
                    // the cached list as it was.
                    try { _cache.Remove(ENTERTAINMENT_KEY); } catch {}
                }
                catch (Exception ex)
                {
                    // Every exception from the try block, including AttachmentNotFound, is rolled
                    // back and rethrown as UpdateFailed. Only the original message is carried
                    // over.
                    uow.Rollback();
                    throw new KSAException(KSAExceptionCode.Entertainment.UpdateFailed, ex.Message);
                }
            }
        }

        /// <summary>
        /// Gets a single <seealso cref="Entertainment"/>.
        /// </summary>
        /// <param name="id">Entertainment id.</param>
        /// <returns>A <seealso cref="EntertainmentDTO"/> object containing the retrieved Entertainment.</returns>
        /// <exception cref="KSAException"></exception>
        public async Task<EntertainmentDTO> Get(int id)
        {
            // An id of 0 is rejected without querying. Any other id, including a negative one,
            // goes to Find.
            if (id == 0)
            {
                throw new KSAException(KSAExceptionCode.Entertainment.NotFound);
            }

            // A null result from Find becomes NotFound. This read goes to the repository, not to
            // the cache, so inactive records can be returned too.
            return new EntertainmentDTO(await _entertainmentRepository.Find(id) ?? throw new KSAException(KSAExceptionCode.Entertainment.NotFound));
        }

        /// <summary>
        /// Gets all <seealso cref="Entertainment"/>'s based on the provided filters.
        /// </summary>
        /// <param name="parameters">Entertainment query parameters</param>
        /// <returns>A <seealso cref="EntertainmentDTO"/> collection containing the retrieved Entertainments.</returns>
        public async Task<BaseListResponse<EntertainmentDTO>> GetAll(EntertainmentParameters parameters)
        {
            // The null-conditional passes a null repository result on as null instead of mapping
            // it. Every row that is returned is wrapped in an EntertainmentDTO.
            return new BaseListResponse<EntertainmentDTO>(
                (await _entertainmentRepository.GetAll(parameters))?.Select(t => new EntertainmentDTO(t))
                );
        }

        /// <summary>
        /// Gets <seealso cref="Entertainment"/> totals based on the provided filters.
        /// </summary>
        /// <param name="parameters">Entertainment query parameters</param>
        /// <returns>A <seealso cref="TotalsBase"/> collection containing the totals.</returns>
        public async Task<TotalsBase> GetTotals(EntertainmentParameters parameters)
        {
            // Totals are taken from the repository's generic totals method, with the same filter
            // parameters and the field name "Id".
            return await _entertainmentRepository.GetTotals<EntertainmentParameters, TotalsBase>(parameters, "Id");
        }

        /// <summary>
        /// Deletes a <seealso cref="Entertainment"/>.
        /// </summary>
        /// <param name="id">Entertainment id.</param>
        /// <returns>A <seealso cref="Task"/> object.</returns>
        public async Task Delete(int id)
        {
            // Delete loads the record first, so an unknown id throws NotFound instead of reaching
            // the repository's Delete.
            Entertainment entertainment = await _entertainmentRepository.Find(id);

            if (entertainment == null)
            {
                throw new KSAException(KSAExceptionCode.Entertainment.NotFound);
            }

            // The record is deleted through the repository. Attachment rows are not changed by
            // this method.
            await _entertainmentRepository.Delete(entertainment);
            // The cached active list is dropped after the delete, and any cache error is swallowed
            // as in Create.
            try { _cache.Remove(ENTERTAINMENT_KEY); } catch { }
        }

        /// <summary>
        /// The client list is built from the cached active entertainments, with each one mapped to
        /// EntertainmentData in the requested language. A write appears here only after it removes
        /// the cache key or after the entry expires.
        /// </summary>
        public async Task<BaseListResponse<EntertainmentData>> GetAll(ServiceLanguage language)
        {

            return new(
                (await GetCachedActiveEntertainments())
                .Select(x => new EntertainmentData(x, language))
            );
        }

        /// <summary>
        /// The record is looked up by id in the cached active list only. An inactive or unknown id
        /// makes FirstOrDefault return null, and that null is what the DTO constructor receives.
        /// The English config block is used for English, and the Arabic block for any other
        /// language value.
        /// </summary>
        public async Task<EntertainmentDetailsDTO> GetEntertainmentDetails(int entertainmentId, ServiceLanguage language)
        {
            return new(
               (await GetCachedActiveEntertainments()).FirstOrDefault(entertainment => entertainment.Id == entertainmentId),
               language,
               language == ServiceLanguage.English
                            ? _config.General.English
                            : _config.General.Arabic
                );
        }

        /// <summary>
        /// The record is looked up by type in the cached active list. If several active entries
        /// share a type, the first one in the cached order is used, and with no match null is
        /// passed on.
        /// </summary>
        public async Task<EntertainmentDetailsDTO> GetEntertainmentByType(EntertainmentType type, ServiceLanguage language)
        {
            return new(
               (await GetCachedActiveEntertainments()).FirstOrDefault(entertainment => entertainment.EntertainmentType == type),
                language,
                language == ServiceLanguage.English
                            ? _config.General.English
                            : _config.General.Arabic
                );
        }


        /// <summary>
        /// Loads the active entertainments once and keeps them in the memory cache under
        /// ENTERTAINMENT_KEY for all client read methods.
        /// </summary>
        private async Task<IEnumerable<Entertainment>> GetCachedActiveEntertainments()
        {
            var cacheKey = ENTERTAINMENT_KEY;

            // The factory runs only when the key is missing. Its repository result is stored and
            // returned, and later calls get the cached sequence without a query.
            return await _cache.GetOrCreateAsync(cacheKey, async entry =>
            {
                // Both expirations come from config, counted in days. For example, with an
                // absolute value of 7 and a sliding value of 1, the entry is evicted after one day
                // without reads, and in any case seven days after it was created.
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_config.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_config.General.cachingSlidingExpirationDays));
                // Only active entertainments are loaded, so inactive records never reach the
                // client-facing methods that read from this cache.
                return await _entertainmentRepository.GetAllActive();
            });
        }
    }
}

/*
 * Creates, updates, deletes and reads hero packages, which carry English and Arabic titles,
 * descriptions, button titles, images, a button URL and a price. The set of active packages is
 * kept in the memory cache under one key. Create, Update and Delete each remove that key, so the
 * next GetActive call reloads the list from the repository. Create links image attachments only
 * after the package is saved, because the package Id comes from the insert. Update swaps images
 * and edits fields inside one unit-of-work transaction and rolls the whole change back if any step
 * fails.
 */
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.HeroPackageModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class HeroPackageService : BaseService, IHeroPackageService
    {
        /// <summary>
        /// Cache key for the active list built by GetActive. One entry serves every language,
        /// because language is applied only after the cached list is read.
        /// </summary>
        private readonly string HERO_PACKAGES_KEY = "hero-packages:active";

        private readonly IHeroPackageRepository _heroPackageRepository;
        private readonly IAttachmentRepository _attachmentRepository;
        private readonly IAttachmentService _attachmentService;

        public HeroPackageService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _heroPackageRepository = serviceProvider.GetHeroPackageRepository();
            _attachmentRepository  = serviceProvider.GetAttachmentRepository();
            _attachmentService     = serviceProvider.GetAttachmentService();
        }


        /// <summary>
        /// Both titles must be non-blank. Images are optional, and any image that is found is
        /// linked to the package after the insert.
        /// </summary>
        public async Task<HeroPackageDTO> Create(CreateHeroPackageRequest request)
        {
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.General.CompanySettingsFailed);
            }
            //english and arabic title are required
            if ((string.IsNullOrWhiteSpace(request.TitleEN)) || (string.IsNullOrWhiteSpace(request.TitleAR)))
            {
                throw new KSAException(KSAExceptionCode.HeroPackage.HeroPackageRequiredFields);
            }

            // An image id of zero or less means no image, so the lookup is skipped and the stored
            // URL stays null.
            var englishAttachment = request.ImageIdEn > 0 ? await _attachmentRepository.GetAttachment(request.ImageIdEn) : null;
            var arabicAttachment = request.ImageIdAr > 0 ? await _attachmentRepository.GetAttachment(request.ImageIdAr) : null;


            // The package starts active, with the added and modified dates set from the same UTC
            // clock. The returned entity supplies the Id used below.
            var dbHeroPackage = await _heroPackageRepository.Add(new HeroPackage
            {
                TitleEN = request.TitleEN,
                TitleAR = request.TitleAR,
                DescriptionEN = request.DescriptionEN,
                DescriptionAR = request.DescriptionAR,
                ButtonTitleEN = request.ButtonTitleEN,
                ButtonTitleAR = request.ButtonTitleAR,
                ImageIdEn = request.ImageIdEn,
                ImageIdAr = request.ImageIdAr,
                ImageUrlEn = englishAttachment?.FileUrl,
                ImageUrlAr = arabicAttachment?.FileUrl,
                ButtonUrl = request.ButtonUrl,
                Price = request.Price,
                AddedDate = DateTime.UtcNow,
                ModifiedDate = DateTime.UtcNow,
                IsActive = true
            });

            //associate attachment with the new hero package being added
            if (englishAttachment != null) englishAttachment.HeroPackageId = dbHeroPackage.Id;
            // The attachments can point at the package only once Add has produced its Id.
            if (arabicAttachment != null) arabicAttachment.HeroPackageId = dbHeroPackage.Id;

            if (englishAttachment != null) await _attachmentRepository.Update(englishAttachment);
            if (arabicAttachment != null) await _attachmentRepository.Update(arabicAttachment);

            // A cache failure is swallowed here, so it cannot fail a create whose rows are already
            // saved.
            try { _memoryCache.Remove(HERO_PACKAGES_KEY); } catch { }

            return new HeroPackageDTO(dbHeroPackage);
        }

        public async Task Update(UpdateHeroPackageRequest request)
        {
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.General.CompanySettingsFailed);
            }

            // The package is read outside the transaction, and a missing id is rejected before any
            // transaction is opened.
            var dbHeroPackage = await _heroPackageRepository.Find(request.Id);
            if(dbHeroPackage == null)
            {
                throw new KSAException(KSAExceptionCode.HeroPackage.HeroPackageNotAddedYet);
            }

            // The session is disposed when the method returns, on success or on error.
            using var transactionSession = new TransactionSession(_services);
            UnitOfWork unitOfWork = transactionSession.UnitOfWork;
            unitOfWork.Begin(IsolationLevel.ReadCommitted);

            try
            {
                List<Task> updateTasks = new List<Task>();

                // The Arabic image is replaced only for a positive id that differs from the stored
                // one. For example, stored 5 with request 5 or request 0 leaves the image as it
                // is, while request 7 swaps it.
                if((request.ImageIdAr > 0) && (request.ImageIdAr != dbHeroPackage.ImageIdAr))
                {
                    // This checks that the attachment exists before any detach runs. The
                    // attachment is then re-read through the unit of work, and that copy is the
                    // one that gets modified.
                    var fetchedPlan = await _attachmentRepository.Get(request.ImageIdAr);
                    if (fetchedPlan == null)
                    {
                        throw new KSAException(KSAExceptionCode.General.AttachmentNotFound);
                    }

                    // The same unit of work is passed here as for the updates that follow.
                    await _attachmentService.DetachPrimaryPlanAttachments(dbHeroPackage.Id, ServiceLanguage.Arabic, AttachmentCategory.HeroPackage, unitOfWork);

                    var arAttachment = await unitOfWork.AttachmentRepository.Get(request.ImageIdAr);
                    if (arAttachment == null) throw new KSAException(KSAExceptionCode.General.AttachmentNotFound);

                    arAttachment.FileLanguage = ServiceLanguage.Arabic;
                    arAttachment.HeroPackageId = dbHeroPackage.Id;

                    // The package takes its URL and id from the attachment as read, so the two
                    // stay consistent.
                    dbHeroPackage.ImageUrlAr = arAttachment.FileUrl;
                    dbHeroPackage.ImageIdAr = arAttachment.Id;

                    // The update is collected rather than awaited, and it finishes at the WhenAll
                    // below.
                    updateTasks.Add(unitOfWork.AttachmentRepository.Update(arAttachment));
                }

                // This mirrors the Arabic branch for the English image, with the same rule on
                // positive, changed ids.
                if((request.ImageIdEn > 0) && (request.ImageIdEn != dbHeroPackage.ImageIdEn))
                {
                    var fetchedPlan = await _attachmentRepository.Get(request.ImageIdEn);
                    if (fetchedPlan == null)
                    {
                        throw new KSAException(KSAExceptionCode.General.AttachmentNotFound);
                    }

                    await _attachmentService.DetachPrimaryPlanAttachments(dbHeroPackage.Id, ServiceLanguage.English, AttachmentCategory.HeroPackage, unitOfWork);

                    var enAttachment = await unitOfWork.AttachmentRepository.Get(request.ImageIdEn);
                    if (enAttachment == null) throw new KSAException(KSAExceptionCode.General.AttachmentNotFound);

                    enAttachment.FileLanguage = ServiceLanguage.English;
                    enAttachment.HeroPackageId = dbHeroPackage.Id;

                    dbHeroPackage.ImageUrlEn = enAttachment.FileUrl;
                    dbHeroPackage.ImageIdEn = enAttachment.Id;

                    updateTasks.Add(unitOfWork.AttachmentRepository.Update(enAttachment));
                }


                // Null or whitespace text fields keep their stored value; for example, a TitleEN
                // of "  " leaves the title unchanged. Price and IsActive are always overwritten,
                // so a request that leaves them at their defaults sets those defaults.
                dbHeroPackage.TitleEN = string.IsNullOrWhiteSpace(request.TitleEN) ? dbHeroPackage.TitleEN : request.TitleEN;
                dbHeroPackage.TitleAR = string.IsNullOrWhiteSpace(request.TitleAR) ? dbHeroPackage.TitleAR : request.TitleAR;
                dbHeroPackage.DescriptionEN = string.IsNullOrWhiteSpace(request.DescriptionEN) ? dbHeroPackage.DescriptionEN : request.DescriptionEN;
                dbHeroPackage.DescriptionAR = string.IsNullOrWhiteSpace(request.DescriptionAR) ? dbHeroPackage.DescriptionAR : request.DescriptionAR;
                dbHeroPackage.ButtonTitleEN = string.IsNullOrWhiteSpace(request.ButtonTitleEN) ? dbHeroPackage.ButtonTitleEN : request.ButtonTitleEN;
                dbHeroPackage.ButtonTitleAR = string.IsNullOrWhiteSpace(request.ButtonTitleAR) ? dbHeroPackage.ButtonTitleAR : request.ButtonTitleAR;
                dbHeroPackage.ButtonUrl = string.IsNullOrWhiteSpace(request.ButtonUrl) ? dbHeroPackage.ButtonUrl : request.ButtonUrl;
                dbHeroPackage.Price = request.Price;
                dbHeroPackage.ModifiedDate = DateTime.UtcNow;
                dbHeroPackage.IsActive = request.IsActive;

                updateTasks.Add(unitOfWork.HeroPackageRepository.Update(dbHeroPackage));

                // Every collected update, whether image or package, must finish before the commit.
                await Task.WhenAll(updateTasks);
                
                // Invalidate cache after update
                _memoryCache.Remove(HERO_PACKAGES_KEY);

                // The commit runs only after all updates succeed.
                unitOfWork.Commit();
            }
            catch (Exception ex)
            {
                // Any failure, including a missing attachment, rolls everything back. It is
                // rethrown as an UpdateFailed code carrying only the original message.
                unitOfWork.Rollback();
                throw new KSAException(KSAExceptionCode.Entertainment.UpdateFailed, ex.Message, logException: false);
            }
        }


        /// <summary>
        /// A missing id throws the same not-found code used by Get and Update.
        /// </summary>
        public async Task Delete(int id)
        {
            var plan = await _heroPackageRepository.Find(id);

            if (plan == null)
            {
                throw new KSAException(KSAExceptionCode.HeroPackage.HeroPackageNotAddedYet);
            }

            // Only the package is deleted here, and its attachments are not touched by this
            // method.
            await _heroPackageRepository.Delete(plan);

            try { _memoryCache.Remove(HERO_PACKAGES_KEY); } catch { }
        }

        /// <summary>
        /// The package is read without the cache, so the result reflects the current row.
        /// </summary>
        public async Task<HeroPackageDTO> Get(int id)
        {
            var plan = await _heroPackageRepository.Find(id);

            if(plan == null)
            {
                throw new KSAException(KSAExceptionCode.HeroPackage.HeroPackageNotAddedYet);
            }

            return new HeroPackageDTO(plan);
        }

        /// <summary>
        /// Filtering is left to the repository, and the entities are wrapped as returned, not
        /// mapped to DTOs.
        /// </summary>
        public async Task<BaseListResponse<HeroPackage>> GetAll(HeroPackageViewParameters parameters)
        {
            var items = await _heroPackageRepository.GetAll(parameters);

            return new BaseListResponse<HeroPackage>(items);
        }


        public async Task<TotalsBase> GetTotals(HeroPackageViewParameters parameters)
        {
            // The parameters and the string "Id" are passed to the repository's generic totals
            // query.
            var response = await _heroPackageRepository.GetTotals<HeroPackageViewParameters, HeroPackageTotals>(parameters, "Id");

            return response;
        }

        /// <summary>
        /// The repository is hit only on a cache miss, and each call then projects the shared list
        /// into the requested language.
        /// </summary>
        public async Task<BaseListResponse<MobileHeroPackageDTO>> GetActive(ServiceLanguage language)
        {
            var heroPackages = await _memoryCache.GetOrCreateAsync(HERO_PACKAGES_KEY, async entry =>
            {
                // Both expirations come from configuration in days. The absolute value caps the
                // entry's lifetime, and the sliding value drops it sooner if it goes unread.
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_config.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_config.General.cachingSlidingExpirationDays));
                return await _heroPackageRepository.GetAllActive();
            });

            // A null cached result becomes an empty list. Items are ordered by Id with the highest
            // first; for example, ids 3, 9 and 5 come out as 9, 5, 3.
            var mobileHeroPackages = heroPackages?.Select(x => new MobileHeroPackageDTO(x, language)).OrderByDescending(x=> x.Id).ToList() ?? new List<MobileHeroPackageDTO>();

            return new BaseListResponse<MobileHeroPackageDTO>(mobileHeroPackages);
        }


    }
}

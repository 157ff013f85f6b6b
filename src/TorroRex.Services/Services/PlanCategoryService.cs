/*
 * Creates, reads, lists, counts, updates and deletes plan categories, each of which can carry one
 * English and one Arabic image attachment. Create reads the requested attachments, stores their
 * URLs on the new category, then points each attachment back at the category. Update runs inside a
 * serializable transaction: when an image id changes, it detaches the old attachment for that
 * language, links the new one and copies its id and URL onto the category, then saves the category
 * and commits. Any exception rolls the transaction back and is rethrown to the caller.
 */
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.PlanModels.Categories;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class PlanCategoryService : BaseService, IPlanCategoryService
    {
        /// <summary>
        /// Repositories and the attachment service are resolved once from the service provider in
        /// the constructor.
        /// </summary>
        private readonly IPlanCategoryRepository _planCategoryRepository;
        private readonly IAttachmentRepository _attachmentRepository;
        private readonly IAttachmentService _attachmentService;

        public PlanCategoryService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _planCategoryRepository = serviceProvider.GetPlanCategoryRepository();
            _attachmentRepository = serviceProvider.GetAttachmentRepository();
            _attachmentService = serviceProvider.GetAttachmentService();
        }

        /// <summary>
        /// Throws InvalidInput when the request is null; image ids that are null or not above zero
        /// are never looked up.
        /// </summary>
        public async Task<PlanCategoryDTO> Create(CreatePlanCategoryRequest category)
        {
            if (category == null)
            {
                throw new KSAException(KSAExceptionCode.General.InvalidInput);
            }

            var englishAttachment = category.ImageIdEN != null && category.ImageIdEN > 0 ? await _attachmentRepository.GetAttachment(category.ImageIdEN) : null;
            var arabicAttachment = category.ImageIdAR != null && category.ImageIdAR > 0 ? await _attachmentRepository.GetAttachment(category.ImageIdAR) : null;

            // The requested image ids are stored as given, while the URLs come from the looked-up
            // attachments, so an id whose lookup yields null leaves its URL null.
            var newCategory = await _planCategoryRepository.Add(new PlanCategory()
            {
                NameEN = category.NameEN,
                NameAR = category.NameAR,
                ImageIdEN = category?.ImageIdEN,
                ImageIdAR = category?.ImageIdAR,
                ImageUrlEN = englishAttachment?.FileUrl,
                ImageUrlAR = arabicAttachment?.FileUrl
            });


            // The back-links can only be written after Add, because they need the new category's
            // Id.
            if (englishAttachment != null)
            {
                englishAttachment.PlanCategoryId = newCategory.Id;
                await _attachmentRepository.Update(englishAttachment);
            }

            if (arabicAttachment != null)
            {
                arabicAttachment.PlanCategoryId = newCategory.Id;
                await _attachmentRepository.Update(arabicAttachment);
            }

            return new PlanCategoryDTO(newCategory);
        }

        /// <summary>
        /// Renames the category and replaces its images; an image id that is null, zero or equal to
        /// the current one leaves that image unchanged.
        /// </summary>
        public async Task Update(UpdatePlanCategoryRequest category)
        {
            // Id 0 is rejected as InvalidCategory, while an id with no stored row is rejected as
            // InvalidCategoryId.
            if (category?.Id == 0)
            {
                throw new KSAException(KSAExceptionCode.Plan.InvalidCategory);
            }

            var dbCategory = await _planCategoryRepository.Find(category.Id);

            if (dbCategory == null)
            {
                throw new KSAException(KSAExceptionCode.Plan.InvalidCategoryId);
            }
            // The session is disposed when the using block ends, after a commit or a rollback.
            using (var transactionSession = new TransactionSession(_services))
            {
                var uow = transactionSession.UnitOfWork;
                // Attachment reads and writes below go through the unit of work so they share this
                // transaction.
                uow.Begin(IsolationLevel.Serializable);

                try
                {
                    dbCategory.NameEN = category.NameEN;
                    dbCategory.NameAR = category.NameAR;

                    var updateTasks = new System.Collections.Generic.List<Task>();

                    // Example: if the current ImageIdAR is 12, a request with 12 or 0 changes
                    // nothing, while 15 detaches the old Arabic image and links attachment 15.
                    if (category.ImageIdAR > 0 && category.ImageIdAR != dbCategory.ImageIdAR)
                    {
                        // First existence check, made through the repository outside the
                        // transaction before anything is detached.
                        if (await _attachmentRepository.GetAttachment((int)category.ImageIdAR) == null)
                        {
                            throw new KSAException(KSAExceptionCode.Attachment.InvalidId);
                        }

                        await _attachmentService.DetachPlanCategoryAttachments(dbCategory.Id, ServiceLanguage.Arabic, AttachmentCategory.CreateCategory, uow);

                        // Read again through the unit of work so the entity that gets updated
                        // belongs to the transaction.
                        var arabicAttachment = await uow.AttachmentRepository.GetAttachment((int)category.ImageIdAR);

                        if (arabicAttachment == null)
                        {
                            throw new KSAException(KSAExceptionCode.Attachment.InvalidId);
                        }

                        arabicAttachment.FileLanguage = ServiceLanguage.Arabic;
                        arabicAttachment.PlanCategoryId = dbCategory.Id;
                        dbCategory.ImageUrlAR = arabicAttachment.FileUrl;
                        dbCategory.ImageIdAR = arabicAttachment.Id;

                        updateTasks.Add(uow.AttachmentRepository.Update(arabicAttachment));

                    }

                    if (category.ImageIdEN > 0 && category.ImageIdEN != dbCategory.ImageIdEN)
                    {

                        if (await _attachmentRepository.GetAttachment((int)category.ImageIdEN) == null)
                        {
                            throw new KSAException(KSAExceptionCode.Attachment.InvalidId);
                        }

                        await _attachmentService.DetachPlanCategoryAttachments(dbCategory.Id, ServiceLanguage.English, AttachmentCategory.CreateCategory, uow);

                        var englishAttachment = await uow.AttachmentRepository.GetAttachment((int)category.ImageIdEN);

                        if (englishAttachment == null)
                        {
                            throw new KSAException(KSAExceptionCode.Attachment.InvalidId);
                        }

                        englishAttachment.FileLanguage = ServiceLanguage.English;
                        englishAttachment.PlanCategoryId = dbCategory.Id;

                        dbCategory.ImageUrlEN = englishAttachment.FileUrl;
                        dbCategory.ImageIdEN = englishAttachment.Id;

                        updateTasks.Add(uow.AttachmentRepository.Update(englishAttachment));
                    }

                    // The attachment updates for both languages are awaited together before the
                    // category row is saved.
                    await Task.WhenAll(updateTasks);

                    await _planCategoryRepository.Update(dbCategory);

                    uow.Commit();
                }
                catch (Exception)
                {
                    // Any failure, including the KSAExceptions thrown above, undoes the detach and
                    // attachment updates before being rethrown.
                    uow.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Id 0 fails as InvalidCategory; an id with no stored row fails as InvalidCategoryId
        /// through the throw expression below.
        /// </summary>
        public async Task<PlanCategoryDTO> Get(int id)
        {
            if (id == 0)
            {
                throw new KSAException(KSAExceptionCode.Plan.InvalidCategory);
            }

            var category = await _planCategoryRepository.Find(id);

            return category != null ? new PlanCategoryDTO(category) : throw new KSAException(KSAExceptionCode.Plan.InvalidCategoryId);
        }

        public async Task<BaseListResponse<PlanCategoryDTO>> GetAll(PlanCategoryParameters parameters)
        {
            var planCategories = await _planCategoryRepository.GetAll(parameters);

            // A null result from the repository is passed on as null instead of an empty sequence.
            return new BaseListResponse<PlanCategoryDTO>(planCategories?.Select(t => new PlanCategoryDTO(t)));
        }

        public async Task<TotalsBase> GetTotals(PlanCategoryParameters parameters)
        {
            // Totals come from the repository with the same filter parameters as GetAll, with "Id"
            // as the second argument.
            return await _planCategoryRepository.GetTotals<PlanCategoryParameters, TotalsBase>(parameters, "Id");
        }

        /// <summary>
        /// Unlike Get, an id of 0 is not rejected up front; it fails as InvalidCategoryId only if
        /// no row is found.
        /// </summary>
        public async Task Delete(int id)
        {
            var category = await _planCategoryRepository.Find(id);

            if (category == null)
            {
                throw new KSAException(KSAExceptionCode.Plan.InvalidCategoryId);
            }

            await _planCategoryRepository.Delete(category);
        }
    }
}

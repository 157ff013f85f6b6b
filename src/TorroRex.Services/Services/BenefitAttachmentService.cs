/*
 * Links attachment records to a benefit by setting their BenefitId, and unlinks records that no
 * longer belong by calling DetachIds and saving them. On add, the listed attachments and then
 * their thumbnails are fetched and stamped with the benefit id. On update, the benefit's stored
 * gallery images are compared with the incoming BenefitImage models. Stored images missing from
 * the list are detached and new ones attached, then each model's image and thumbnail and any
 * replaced old image or thumbnail are updated. Both entry points throw a KSAException for an empty
 * list. All repository access goes through GetAttachmentRepository.
 */
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.AttachmentModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Comparers;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class BenefitAttachmentService : BaseService, IBenefitAttachmentService
    {
        private readonly IAttachmentRepository _attachmentRepository;

        public BenefitAttachmentService(IServiceProvider services) : base(services)
        {
            _attachmentRepository = services.GetAttachmentRepository();
        }

        /// <summary>
        /// Detach and attach finish before the final loop. That loop covers models of every
        /// category, not only BenefitImage, and saves the gallery images a second time.
        /// </summary>
        public async Task HandleAttachmentsOnUpdate(IEnumerable<AttachmentModel> attachments, int benefitId, ServiceLanguage language, IUnitOfWork uow = null)
        {
            if (!attachments.Any())
            {
                throw new KSAException(KSAExceptionCode.Benefit.BenefitImagesRequired, $"{language}");
            }

            // Only images of category BenefitImage for this benefit and language are compared
            // below.
            IEnumerable<Attachment> galleryImagesFromDb = await GetAttachmentRepository(uow).GetBenefitImages(benefitId, AttachmentCategory.BenefitImage, language);

            var tasks = new List<Task>();
            await DetachBenefitImages(galleryImagesFromDb, attachments.Where(x => x.Category == AttachmentCategory.BenefitImage), uow);

            await AttachBenefitImages(galleryImagesFromDb, attachments.Where(x => x.Category == AttachmentCategory.BenefitImage), benefitId, uow);
      
            // One fetch covers every id the loop needs: Id, ThumbnailId, OldId and OldThumbnailId.
            // For example, a model with Id 5, ThumbnailId 6 and OldId 3 gives [5, 6, 3].
            var allIds = attachments.Select(x => x.Id).ToList();
            allIds.AddRange(attachments.Where(x => x.ThumbnailId.HasValue).Select(x => x.ThumbnailId.Value));
            allIds.AddRange(AddOldIdsToList(attachments));
            IEnumerable<Attachment> attachmentsDb = await GetAttachmentRepository(uow).Get(allIds);

            foreach (var newAttachment in attachments)
            {
                if (newAttachment.OldId.HasValue)
                {
                    // If an id was not returned by Get, FirstOrDefault yields null and the next
                    // member access throws NullReferenceException.
                    var oldImage = attachmentsDb.FirstOrDefault(x => x.Id == newAttachment.OldId);
                    oldImage.DetachIds();
                    tasks.Add(GetAttachmentRepository(uow).Update(oldImage));
                }
                var image = attachmentsDb.FirstOrDefault(x => x.Id == newAttachment.Id);
                image.BenefitId = benefitId;
                // Updates are started without awaiting and run together. They are collected in
                // tasks and awaited only at the end.
                tasks.Add(GetAttachmentRepository(uow).Update(image));
                if (newAttachment.ThumbnailId.HasValue)
                {
                    var thumbnailImage = attachmentsDb.FirstOrDefault(x => x.Id == newAttachment.ThumbnailId);
                    thumbnailImage.BenefitId = benefitId;
                    tasks.Add(GetAttachmentRepository(uow).Update(thumbnailImage));
                }
                if (newAttachment.OldThumbnailId.HasValue)
                {
                    var oldThumbnail = attachmentsDb.FirstOrDefault(x => x.Id == newAttachment.OldThumbnailId.Value);
                    oldThumbnail.DetachIds();
                    tasks.Add(GetAttachmentRepository(uow).Update(oldThumbnail));
                }
            }
            // If any update fails, WhenAll rethrows after all tasks have completed.
            await Task.WhenAll(tasks);
        }

        public async Task HandleAttachmentsOnAdd(IEnumerable<AttachmentModel> attachments, int benefitId, ServiceLanguage language, IUnitOfWork uow = null)
        {
            if (!attachments.Any())
            {
                throw new KSAException(KSAExceptionCode.Benefit.BenefitImagesRequired, $"{language}");
            }

            // Only the main attachment ids are fetched here; thumbnails are fetched by their own
            // query below.
            IEnumerable<Attachment> attachmentsDb = await GetAttachmentRepository(uow).Get(attachments.Select(x => x.Id));

            await AttachOnAdd(benefitId, attachmentsDb, uow);

            if (attachments.Any(a => a.ThumbnailId.HasValue))
            {
                var thumbnailIds = attachments.Where(a => a.ThumbnailId.HasValue).Select(t => t.ThumbnailId.Value);
                await HandleThumbnailAttachmentsOnAdd(thumbnailIds, benefitId, uow);
            }
        }

        private async Task HandleThumbnailAttachmentsOnAdd(IEnumerable<int> thumbnailIds, int benefitId, IUnitOfWork uow = null)
        {
            IEnumerable<Attachment> thumbnailAttachments = await GetAttachmentRepository(uow).Get(thumbnailIds);
            await AttachOnAdd(benefitId, thumbnailAttachments, uow);
        }

        private async Task AttachOnAdd(int benefitId, IEnumerable<Attachment> attachmentsDb, IUnitOfWork uow = null)
        {
            var tasks = new List<Task>();

            foreach (var attachment in attachmentsDb)
            {
                attachment.BenefitId = benefitId;
                tasks.Add(GetAttachmentRepository(uow).Update(attachment));
            }

            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Duplicates are not removed, so an id listed as both OldId and OldThumbnailId appears
        /// twice.
        /// </summary>
        private List<int> AddOldIdsToList(IEnumerable<AttachmentModel> attachments)
        {
            var ids = new List<int>();
            foreach (var image in attachments)
            {
                if (image.OldId.HasValue)
                {
                    ids.Add(image.OldId.Value);
                }
                if (image.OldThumbnailId.HasValue)
                {
                    ids.Add(image.OldThumbnailId.Value);
                }
            }
            return ids;
        }

        private async Task DetachBenefitImages(IEnumerable<Attachment> dbAttachments, IEnumerable<AttachmentModel> newAttachments, IUnitOfWork uow = null)
        {
            // AttachmentComparer.Id decides which models are equal. The result is the stored
            // images that have no counterpart in the incoming list. If it matches on Id, stored
            // {1,2,3} with incoming {2,4} detaches 1 and 3.
            var oldImages = dbAttachments.Select(x => new AttachmentModel(x));
            var matchingImages = oldImages.Intersect(newAttachments, AttachmentComparer.Id);
            var nonMatchingImages = oldImages.Except(matchingImages, AttachmentComparer.Id);

            foreach (var attachment in nonMatchingImages)
            {
                var attachmentDb = dbAttachments.FirstOrDefault(x => x.Id == attachment.Id);
                attachmentDb.DetachIds();
                // Each detach is awaited in turn, unlike the concurrent updates in
                // HandleAttachmentsOnUpdate.
                await GetAttachmentRepository(uow).Update(attachmentDb);
            }
        }

        private async Task AttachBenefitImages(IEnumerable<Attachment> dbAttachments, IEnumerable<AttachmentModel> newAttachments, 
            int benefitId, IUnitOfWork uow = null)
        {
            var oldImages = dbAttachments.Select(x => new AttachmentModel(x));

            // Incoming models with no stored counterpart; with stored {1,2,3} and incoming {2,4},
            // only 4 is fetched and attached. The early return skips the fetch when there are
            // none.
            var nonMatchingImages = newAttachments.Except(oldImages, AttachmentComparer.Id);

            if (!nonMatchingImages.Any()) return;

            IEnumerable<Attachment> nonMatchingAttachments = await GetAttachmentRepository(uow).Get(nonMatchingImages.Select(x => x.Id));

            foreach (var attachment in nonMatchingAttachments)
            {
                attachment.BenefitId = benefitId;
                await GetAttachmentRepository(uow).Update(attachment);
            }
        }

        /// <summary>
        /// Without a unit of work the injected repository is used; otherwise the unit of work's
        /// AttachmentRepository handles every read and update.
        /// </summary>
        private IAttachmentRepository GetAttachmentRepository(IUnitOfWork uow)
        {
            return uow == null ? _attachmentRepository : uow.AttachmentRepository;
        }
    }
}

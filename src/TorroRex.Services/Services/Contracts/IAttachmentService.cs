/*
 * Declares creating and detaching attachments for several entity kinds: images, web views and
 * teaser videos are created, while interests, carousel entities, primary and secondary plans, plan
 * categories and entertainment items have theirs detached, and detached ones can be deleted
 * together. All methods but DeleteDetachedAttachments take an optional IUnitOfWork defaulting to
 * null, which callers may pass to share one unit of work.
 */
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.AttachmentModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Services.Services.Contracts
{
    public interface IAttachmentService
    {
        Task<Attachment> CreateAttachment(
            byte[] image,
            AttachmentCategory category,
            int? userId,
            ServiceLanguage language,
            IUnitOfWork uow = null,
            OrientationType? orientation = null);

        Task DeleteDetachedAttachments();

        Task DetachInterestAttachments(int interestId, ServiceLanguage serviceLanguage, IUnitOfWork uow = null);

        Task<Attachment> CreateWebViewAttachment(
            AttachmentWebViewSendModel attachment,
            int? userId,
            IUnitOfWork uow = null);

        Task<TeaserVideoAttachmentModel> CreateTeaserVideoAttachments(
            byte[] video,
            int? userId,
            ServiceLanguage language,
            IUnitOfWork uow = null);

        /// <summary>
        /// Carousel, primary plan, secondary plan, plan category and entertainment detach calls
        /// share one shape: entity id, language, category and optional unit of work.
        /// </summary>
        Task DetachCarouselEntityAttachments(
            int entityId,
            ServiceLanguage serviceLanguage,
            AttachmentCategory category,
            IUnitOfWork uow = null);

        Task DetachPrimaryPlanAttachments(
            int entityId,
            ServiceLanguage serviceLanguage,
            AttachmentCategory category,
            IUnitOfWork uow = null);

        Task DetachSecondaryPlanAttachments(
            int entityId,
            ServiceLanguage serviceLanguage,
            AttachmentCategory category,
            IUnitOfWork uow = null);

        Task DetachPlanCategoryAttachments(
            int entityId,
            ServiceLanguage serviceLanguage,
            AttachmentCategory category,
            IUnitOfWork uow = null);
        
         /// <summary>
         /// Unlike the other detach methods, this one returns an Attachment.
         /// </summary>
         Task<Attachment> DetachEntertainmentAttachments(
            int entityId,
            ServiceLanguage serviceLanguage,
            AttachmentCategory category,
            IUnitOfWork uow = null);
    }
}

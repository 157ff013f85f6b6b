/*
 * Declares the attachment queries on top of the base repository. Most lookups take an owner id
 * (interest, primary or secondary plan, plan category, carousel entity, entertainment, product or
 * benefit), and many also take an AttachmentCategory and a ServiceLanguage to narrow the set.
 * Deletes come in two forms: by a sequence of attachments and by benefit id.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IAttachmentRepository : IBaseRepository<Attachment>
    {
        /// <summary>
        /// The id is nullable, so an optional reference can be passed as it is.
        /// </summary>
        Task<Attachment> GetAttachment(int? id);
        /// <summary>
        /// This overload narrows a set of ids by language and category; the overload that takes
        /// only ids has no such filters.
        /// </summary>
        Task<IEnumerable<Attachment>> Get(IEnumerable<int> ids, ServiceLanguage language, AttachmentCategory category);
        Task<IEnumerable<Attachment>> GetDetachedAttachments();
        Task<IEnumerable<Attachment>> GetInterestImages(int interestId);
        Task<IEnumerable<Attachment>> GetPrimaryPlanImages(int primaryPlanId, AttachmentCategory category);
        Task<IEnumerable<Attachment>> GetSecondaryPlanImages(int secondaryPlanId, AttachmentCategory category);
        Task<IEnumerable<Attachment>> GetPlanCategoryImages(int planCategoryId, AttachmentCategory category);
        Task<IEnumerable<Attachment>> GetCarouselImages(int carouselEntityId, AttachmentCategory category);
        Task<IEnumerable<Attachment>> GetEntertainmentImages(int entertainmentId, AttachmentCategory category);
        Task<IEnumerable<Attachment>> GetProductsAttachments(int productId);
        /// <summary>
        /// Same as the product lookup above, with a ServiceLanguage added.
        /// </summary>
        Task<IEnumerable<Attachment>> GetProductsAttachments(int productId, ServiceLanguage language);
        Task Delete(IEnumerable<Attachment> attachments);
        Task<IEnumerable<Attachment>> Get(IEnumerable<int> ids);
        /// <summary>
        /// GetBenefitImages has three overloads: benefit with category and language, benefit alone,
        /// and benefit with language.
        /// </summary>
        Task<IEnumerable<Attachment>> GetBenefitImages(int benefitId, AttachmentCategory category, ServiceLanguage language);
        Task<IEnumerable<Attachment>> GetBenefitImages(int benefitId);
        Task<IEnumerable<Attachment>> GetBenefitImages(int benefitId, ServiceLanguage language);
        /// <summary>
        /// Takes many benefit ids at once, so callers can fetch images for a list of benefits in
        /// one call.
        /// </summary>
        Task<IEnumerable<Attachment>> GetAttachmentByBenefits(IEnumerable<int> benefitIds, AttachmentCategory category, ServiceLanguage language);
        Task DeleteByBenefitId(int benefitId);
        /// <summary>
        /// Language defaults to ServiceLanguage.English when the caller leaves it out.
        /// </summary>
        Task<Attachment> GetBenefitHeader(int benefitId, ServiceLanguage language = ServiceLanguage.English);
    }
}

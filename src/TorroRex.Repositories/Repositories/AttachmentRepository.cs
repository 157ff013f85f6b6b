/*
 * Reads and deletes attachment rows by id and by the entity they belong to, such as a product,
 * interest, benefit, plan, plan category, carousel entry or entertainment. Some lookups also
 * filter by category and file language. The plan, plan-category, carousel and entertainment
 * lookups share one helper that writes the parent column into the SQL. The benefit lookups come in
 * several filter combinations, some ordered by Id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class AttachmentRepository : BaseRepository<Attachment>, IAttachmentRepository
    {
        public AttachmentRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<Attachment> GetAttachment(int? id)
        {
            // A null id is passed on as 0.
            return Find(id.GetValueOrDefault());
        }

        public Task<IEnumerable<Attachment>> Get(IEnumerable<int> ids, ServiceLanguage language, AttachmentCategory category)
        {
            // The ids are copied to an array, which Dapper then expands into one parameter each;
            // rows must also match both the language and the category.
            return _dataStore.Query<Attachment>("SELECT * FROM `Attachment` WHERE `Id` IN @ids AND `FileLanguage` = @language AND `Category` = @category",
                new { ids = ids.ToArray(), language, category });
        }

        // Attached to nothing: no parent of any kind.
        public Task<IEnumerable<Attachment>> GetDetachedAttachments()
        {
            // All nine parent columns must be null; a row with any one of them set is left out.
            return _dataStore.Query<Attachment>("SELECT * FROM `Attachment` WHERE `ProductId` IS NULL AND `EntertainmenteId` IS NULL AND `InterestId` IS NULL"
                + " AND `PrimaryPlanId` IS NULL AND `SecondaryPlanId` IS NULL AND `PlanCategoryId` IS NULL AND `CarouselEntityId` IS NULL"
                + " AND `BenefitId` IS NULL AND `HeroPackageId` IS NULL");
        }

        public Task<IEnumerable<Attachment>> GetInterestImages(int interestId)
        {
            // Has no category or language filter, unlike the plan and carousel lookups.
            return _dataStore.Query<Attachment>("SELECT * FROM `Attachment` WHERE `InterestId` = @interestId", new { interestId });
        }

        public Task<IEnumerable<Attachment>> GetPrimaryPlanImages(int primaryPlanId, AttachmentCategory category)
        {
            return ByParent("PrimaryPlanId", primaryPlanId, category);
        }

        public Task<IEnumerable<Attachment>> GetSecondaryPlanImages(int secondaryPlanId, AttachmentCategory category)
        {
            return ByParent("SecondaryPlanId", secondaryPlanId, category);
        }

        public Task<IEnumerable<Attachment>> GetPlanCategoryImages(int planCategoryId, AttachmentCategory category)
        {
            return ByParent("PlanCategoryId", planCategoryId, category);
        }

        public Task<IEnumerable<Attachment>> GetCarouselImages(int carouselEntityId, AttachmentCategory category)
        {
            return ByParent("CarouselEntityId", carouselEntityId, category);
        }

        public Task<IEnumerable<Attachment>> GetEntertainmentImages(int entertainmentId, AttachmentCategory category)
        {
            // The SQL names this column EntertainmenteId, so the helper is given that spelling.
            return ByParent("EntertainmenteId", entertainmentId, category);
        }

        public Task<IEnumerable<Attachment>> GetProductsAttachments(int productId)
        {
            // Returns all of the product's files in every language and category; the next overload
            // narrows them to one language.
            return _dataStore.Query<Attachment>("SELECT * FROM `Attachment` WHERE `ProductId` = @productId", new { productId });
        }

        public Task<IEnumerable<Attachment>> GetProductsAttachments(int productId, ServiceLanguage language)
        {
            return _dataStore.Query<Attachment>("SELECT * FROM `Attachment` WHERE `ProductId` = @productId AND `FileLanguage` = @language", new { productId, language });
        }

        public async Task Delete(IEnumerable<Attachment> attachments)
        {
            // Deletes one row per awaited call, in sequence; an empty sequence does nothing. A
            // failure stops the loop and leaves earlier deletions in place unless an enclosing
            // transaction rolls them back.
            foreach (var attachment in attachments)
            {
                await Delete(attachment);
            }
        }

        public Task<IEnumerable<Attachment>> Get(IEnumerable<int> ids)
        {
            // The sequence is handed to Dapper as it is, unlike the three-filter overload, which
            // copies it to an array first.
            return _dataStore.Query<Attachment>("SELECT * FROM `Attachment` WHERE `Id` IN @ids", new { ids });
        }

        public Task<IEnumerable<Attachment>> GetBenefitImages(int benefitId, AttachmentCategory category, ServiceLanguage language)
        {
            return _dataStore.Query<Attachment>("SELECT * FROM `Attachment` WHERE `BenefitId` = @benefitId AND `Category` = @category AND `FileLanguage` = @language",
                new { benefitId, category, language });
        }

        public Task<IEnumerable<Attachment>> GetBenefitImages(int benefitId)
        {
            // Returns every file of the benefit, lowest Id first, whatever its category or
            // language.
            return _dataStore.Query<Attachment>("SELECT * FROM `Attachment` WHERE `BenefitId` = @benefitId ORDER BY `Id`", new { benefitId });
        }

        public Task<IEnumerable<Attachment>> GetBenefitImages(int benefitId, ServiceLanguage language)
        {
            return _dataStore.Query<Attachment>("SELECT * FROM `Attachment` WHERE `BenefitId` = @benefitId AND `FileLanguage` = @language ORDER BY `Id`",
                new { benefitId, language });
        }

        public Task<IEnumerable<Attachment>> GetAttachmentByBenefits(IEnumerable<int> benefitIds, AttachmentCategory category, ServiceLanguage language)
        {
            // Reads many benefits in one query; rows come back ordered by Id, not grouped by
            // benefit.
            return _dataStore.Query<Attachment>("SELECT * FROM `Attachment` WHERE `BenefitId` IN @benefitIds AND `Category` = @category AND `FileLanguage` = @language ORDER BY `Id`",
                new { benefitIds, category, language });
        }

        public Task DeleteByBenefitId(int benefitId)
        {
            // Removes every attachment of the benefit in one statement, without going through the
            // per-row Delete.
            return _dataStore.Execute("DELETE FROM `Attachment` WHERE `BenefitId` = @benefitId", new { benefitId });
        }

        public Task<Attachment> GetBenefitHeader(int benefitId, ServiceLanguage language = ServiceLanguage.English)
        {
            // Returns the benefit image with the lowest Id in the given language, English by
            // default, or null when there is none.
            return _dataStore.QueryFirstOrDefault<Attachment>(
                "SELECT * FROM `Attachment` WHERE `BenefitId` = @benefitId AND `Category` = @category AND `FileLanguage` = @language ORDER BY `Id` LIMIT 1",
                new { benefitId, category = AttachmentCategory.BenefitImage, language });
        }

        private Task<IEnumerable<Attachment>> ByParent(string column, int parentId, AttachmentCategory category)
        {
            // The column is written into the SQL text rather than bound, so it must be one of the
            // column names this class passes in.
            return _dataStore.Query<Attachment>($"SELECT * FROM `Attachment` WHERE `{column}` = @parentId AND `Category` = @category", new { parentId, category });
        }
    }
}

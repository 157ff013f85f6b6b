/*
 * Reads links between plan tags and plan categories, joined with the category's English and Arabic
 * names, as PlanCategoryTagView rows.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.PlanModels.Tags;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;

namespace TorroRex.Repositories.Repositories.Plans
{
    public class PlanCategoryTagRepository : BaseRepository<PlanCategoryTag>, IPlanCategoryTagRepository
    {
        /// <summary>
        /// The inner JOIN drops any link whose category row is missing. The aliases rename the ids
        /// to the view's PlanCategoryTagId and PlanCategoryId properties.
        /// </summary>
        private const string VIEW = "SELECT t.`Id` AS PlanCategoryTagId, t.`TagId`, t.`CategoryId` AS PlanCategoryId, c.`NameEN`, c.`NameAR` FROM `PlanCategoryTag` t JOIN `PlanCategory` c ON c.`Id` = t.`CategoryId`";

        public PlanCategoryTagRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<PlanCategoryTagView>> GetAllPlanCategoryTag()
        {
            return _dataStore.Query<PlanCategoryTagView>(VIEW);
        }

        public Task<IEnumerable<PlanCategoryTagView>> GetCategoriesByTagId(int? tagId)
        {
            // A null tagId makes the filter TagId = NULL, which in SQL matches no row, so the
            // result is then empty.
            return _dataStore.Query<PlanCategoryTagView>(VIEW + " WHERE t.`TagId` = @tagId", new { tagId });
        }
    }
}

/*
 * Reads and writes the links between benefits and tags. Tags are added one row at a time and
 * removed all together per benefit. Reads join each link to its tag's English and Arabic names.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class BenefitTagRepository : BaseRepository<BenefitTag>, IBenefitTagRepository
    {
        /// <summary>
        /// The inner JOIN drops any BenefitTag row whose TagId has no matching Tag. Callers add
        /// their own WHERE and ORDER BY after this text.
        /// </summary>
        private const string TAG_VIEW = "SELECT bt.`BenefitId`, bt.`TagId`, t.`NameEN`, t.`NameAR` FROM `BenefitTag` bt JOIN `Tag` t ON t.`Id` = bt.`TagId`";

        public BenefitTagRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        /// <summary>
        /// A null list adds nothing. Each id, duplicates included, gets its own Add call, one after
        /// another, so a failure partway leaves the earlier links in place.
        /// </summary>
        public async Task AddManyTagsBenefit(int benefitId, IEnumerable<int> tagIds)
        {
            foreach (var tagId in tagIds ?? new List<int>())
            {
                await Add(new BenefitTag { BenefitId = benefitId, TagId = tagId });
            }
        }

        public Task DeleteAllFromBenefit(int benefitId)
        {
            return _dataStore.Execute("DELETE FROM `BenefitTag` WHERE `BenefitId` = @benefitId", new { benefitId });
        }

        public Task<IEnumerable<BenefitTagView>> GetTagsViewByBenefit(int benefitId)
        {
            // Tags sort by OrderPosition, and Id breaks ties so equal positions keep a fixed
            // order.
            return _dataStore.Query<BenefitTagView>(TAG_VIEW + " WHERE bt.`BenefitId` = @benefitId ORDER BY t.`OrderPosition`, t.`Id`", new { benefitId });
        }

        public Task<IEnumerable<BenefitTagView>> GetTagsView()
        {
            // Rows are grouped by benefit first, so a caller can split the result into per-benefit
            // runs in tag order.
            return _dataStore.Query<BenefitTagView>(TAG_VIEW + " ORDER BY bt.`BenefitId`, t.`OrderPosition`, t.`Id`");
        }
    }
}

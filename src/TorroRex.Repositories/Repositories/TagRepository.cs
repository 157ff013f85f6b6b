/*
 * Manages tags listed in a set order: OrderPosition decides the order, with Id breaking ties.
 * GetLast gives the tag at the end of that order, and UpdateMany saves tags one by one, for
 * example after reordering. GetActive lists only tags attached to at least one active benefit that
 * is not deleted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.TagModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class TagRepository : BaseRepository<Tag>, ITagRepository
    {
        public TagRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        // A tag of either name is the same tag.
        public Task<Tag> Get(string nameEN, string nameAR)
        {
            // Either name matching is enough. If the two names hit two different tags, which one
            // is returned is not defined, because there is no ordering.
            return _dataStore.QueryFirstOrDefault<Tag>("SELECT * FROM `Tag` WHERE `NameEN` = @nameEN OR `NameAR` = @nameAR LIMIT 1", new { nameEN, nameAR });
        }

        public Task<IEnumerable<Tag>> Get()
        {
            // Returns every tag in display order.
            return _dataStore.Query<Tag>("SELECT * FROM `Tag` ORDER BY `OrderPosition`, `Id`");
        }

        public Task<Tag> GetLast()
        {
            // Returns the tag with the highest OrderPosition, ties going to the highest Id, which
            // is the last tag Get() would list.
            return _dataStore.QueryFirstOrDefault<Tag>("SELECT * FROM `Tag` ORDER BY `OrderPosition` DESC, `Id` DESC LIMIT 1");
        }

        public async Task UpdateMany(IEnumerable<Tag> tags)
        {
            // Tags are saved sequentially, each awaited before the next. No transaction is opened
            // here, so a failure partway leaves earlier tags updated and later ones unchanged.
            foreach (var tag in tags)
            {
                await Update(tag);
            }
        }

        public async Task<IEnumerable<TagGridView>> GetGridView(TagParameters parameters)
        {
            // Projects the rows from the base GetAll into grid rows carrying four fields.
            return (await GetAll(parameters)).Select(t => new TagGridView { Id = t.Id, NameEN = t.NameEN, NameAR = t.NameAR, OrderPosition = t.OrderPosition });
        }

        // Tags of at least one benefit that is active and not deleted.
        public Task<IEnumerable<Tag>> GetActive()
        {
            // DISTINCT stops a tag linked to several active benefits from appearing more than
            // once.
            return _dataStore.Query<Tag>("SELECT DISTINCT t.* FROM `Tag` t JOIN `BenefitTag` bt ON bt.`TagId` = t.`Id` JOIN `Benefit` b ON b.`Id` = bt.`BenefitId`"
                + " WHERE b.`IsDeleted` = 0 AND b.`Status` = @active ORDER BY t.`OrderPosition`, t.`Id`", new { active = TorroRex.Entities.Enums.BenefitStatus.Active });
        }

        public Task<TagTotals> GetTagTotals(TagParameters parameters)
        {
            // Delegates to the base totals, counting on the Id column.
            return GetTotals<TagParameters, TagTotals>(parameters, "Id");
        }
    }
}

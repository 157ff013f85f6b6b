/*
 * Reads game configurations: the one a benefit points at, and a grid of games with benefit counts,
 * an optional name search and optional paging.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.GamingModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class BenefitGameRepository : BaseRepository<GameConfiguration>, IBenefitGameRepository
    {
        public BenefitGameRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        // The game a benefit is played through.
        public Task<GameConfiguration> GetGameConfiguration(int benefitId)
        {
            // Follows the benefit's GameConfigurationId; a benefit without one, or an unknown
            // benefit id, gives null. Deleted benefits are not excluded here.
            return _dataStore.QueryFirstOrDefault<GameConfiguration>(
                "SELECT g.* FROM `GameConfiguration` g JOIN `Benefit` b ON b.`GameConfigurationId` = g.`Id` WHERE b.`Id` = @benefitId", new { benefitId });
        }

        // Each game with the number of live benefits played through it; searched by name, paged.
        public Task<IEnumerable<BenefitGameGridView>> GetGridView(BenefitGameParameters parameters)
        {
            // The deleted-benefit test sits in the join condition rather than in WHERE, so a game
            // with no live benefits still appears, with a count of 0.
            var sql = "SELECT g.`Id`, g.`Name`, g.`AddedDate`, COUNT(b.`Id`) AS `BenefitsCount` FROM `GameConfiguration` g"
                + " LEFT JOIN `Benefit` b ON b.`GameConfigurationId` = g.`Id` AND b.`IsDeleted` = 0"
                + " WHERE (@search IS NULL OR g.`Name` LIKE CONCAT('%', @search, '%'))"
                + " GROUP BY g.`Id`, g.`Name`, g.`AddedDate` ORDER BY g.`Id` DESC";
            // Paging applies only when PerPage is positive; null parameters or a PerPage of 0
            // return every game.
            if (parameters?.PerPage > 0)
            {
                sql += " LIMIT @limit OFFSET @offset";
            }
            var perPage = parameters?.PerPage ?? 0;
            // A page below 1 counts as page 1, so PerPage 10 and Page 3 give offset 20; a blank
            // search is sent as null, which drops the name filter.
            return _dataStore.Query<BenefitGameGridView>(sql, new
            {
                search = string.IsNullOrWhiteSpace(parameters?.Search) ? null : parameters.Search,
                limit = perPage,
                offset = (Math.Max(parameters?.Page ?? 1, 1) - 1) * perPage
            });
        }
    }
}

/*
 * Reads commitments through the shared data store, either as raw rows or as grid views joined to
 * their PrimaryPlan. VIEW is the base SELECT that FindCommitmentView, GetAll and GetClientPlan
 * extend with their own WHERE clauses, while GetByPlan reads the Commitment table alone and
 * returns no plan fields.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.CommitmentModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class CommitmentRepository : BaseRepository<Commitment>, ICommitmentRepository
    {
        /// <summary>
        /// The LEFT JOIN keeps commitments whose PlanId matches no plan; their plan name and
        /// offering fields come back null.
        /// </summary>
        private const string VIEW = "SELECT c.*, p.`NameEN` AS PlanNameEN, p.`NameAR` AS PlanNameAR, p.`OfferingId` AS PlanOfferingId FROM `Commitment` c LEFT JOIN `PrimaryPlan` p ON p.`Id` = c.`PlanId`";

        public CommitmentRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<Commitment>> GetByPlan(int planId)
        {
            return _dataStore.Query<Commitment>("SELECT * FROM `Commitment` WHERE `PlanId` = @planId", new { planId });
        }

        public Task<CommitmentGridView> FindCommitmentView(int id)
        {
            return _dataStore.QueryFirstOrDefault<CommitmentGridView>(VIEW + " WHERE c.`Id` = @id", new { id });
        }

        public Task<IEnumerable<CommitmentGridView>> GetAll(CommitmentParameters parameters)
        {
            // If parameters is null, or PerPage is 0 or less, no LIMIT is added and every matching
            // row is returned.
            var perPage = parameters?.PerPage ?? 0;
            // Each filter is skipped when its parameter is null. ORDER BY Id gives the rows a
            // fixed order, so pages do not overlap.
            var sql = VIEW + " WHERE (@planId IS NULL OR c.`PlanId` = @planId) AND (@search IS NULL OR c.`CommitmentId` LIKE @like OR c.`NameEN` LIKE @like OR c.`NameAR` LIKE @like) ORDER BY c.`Id`"
                + (perPage > 0 ? " LIMIT @perPage OFFSET @offset" : "");
            return _dataStore.Query<CommitmentGridView>(sql, new
            {
                planId = parameters?.PlanId,
                search = parameters?.Search,
                like = $"%{parameters?.Search}%",
                perPage,
                offset = (Math.Max(parameters?.Page ?? 1, 1) - 1) * perPage
            });
        }

        // The commitment a plan carries for a number tier.
        public Task<CommitmentGridView> GetClientPlan(int planId, NumberTiers numberTier)
        {
            // When several commitments share the plan and tier, ORDER BY Id LIMIT 1 returns the
            // one with the lowest Id.
            return _dataStore.QueryFirstOrDefault<CommitmentGridView>(VIEW + " WHERE c.`PlanId` = @planId AND c.`NumberTier` = @numberTier ORDER BY c.`Id` LIMIT 1", new { planId, numberTier });
        }
    }
}

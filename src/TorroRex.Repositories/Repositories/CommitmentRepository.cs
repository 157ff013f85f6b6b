using TorroRex.Entities.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.CommitmentModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class CommitmentRepository : BaseRepository<Commitment>, ICommitmentRepository
    {
        public CommitmentRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<Commitment>> GetByPlan(int planId)
        {
            return _dataStore.Query<Commitment>("SELECT * FROM `Commitment` WHERE `PlanId` = @planId", new { planId });
        }

        public Task<CommitmentGridView> GetClientPlan(int primaryPlanId, NumberTiers numberTier)
        {
            return _dataStore.QueryFirstOrDefault<CommitmentGridView>("SELECT * FROM `Commitment` WHERE `PrimaryPlanId` = @primaryPlanId AND `NumberTier` = @numberTier ORDER BY `Id` LIMIT 1", new { primaryPlanId, numberTier });
        }
    }
}

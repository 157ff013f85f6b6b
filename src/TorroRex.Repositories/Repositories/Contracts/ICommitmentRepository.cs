using TorroRex.Entities.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.CommitmentModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface ICommitmentRepository : IBaseRepository<Commitment>
    {

        Task<IEnumerable<Commitment>> GetByPlan(int planId);

        Task<CommitmentGridView> GetClientPlan(int primaryPlanId, NumberTiers numberTier);
    }
}

using TorroRex.Entities.Enums;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface ICommitmentRepository : IBaseRepository<Commitment>
    {
        Task<Commitment> GetClientPlan(int primaryPlanId, NumberTiers numberTier);
    }
}

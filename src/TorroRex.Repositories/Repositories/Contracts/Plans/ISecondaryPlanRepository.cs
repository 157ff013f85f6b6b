using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts.Plans
{
    public interface ISecondaryPlanRepository : IBaseRepository<SecondaryPlan>
    {
        Task<SecondaryPlan> Get(string offeringId);

        Task<SecondaryPlan> GetById(int id);
    }
}

using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts.Plans
{
    public interface IPlanTagRepository : IBaseRepository<PlanTag>
    {
    }
}

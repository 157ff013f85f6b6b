/*
 * Exposes AssignedSecondaryPlanTag storage through the shared IBaseRepository operations.
 */
using TorroRex.Entities.Database;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts.Plans
{
    public interface IAssignedSecondaryPlanTagRepository : IBaseRepository<AssignedSecondaryPlanTag>
    {
    }
}

/*
 * Declares plan tag storage with lookups of the tag assigned to a primary or a secondary plan id.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts.Plans
{
    public interface IPlanTagRepository : IBaseRepository<PlanTag>
    {
        Task<AssignedPrimaryPlanTag> GetAssignedPrimaryPlanTag(int planId);
        Task<AssignedSecondaryPlanTag> GetAssignedSecondaryPlanTag(int planId);
    }
}

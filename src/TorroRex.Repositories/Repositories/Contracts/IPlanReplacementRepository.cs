/*
 * Adds one lookup that returns a PlanReplacement by its old offering id string.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IPlanReplacementRepository : IBaseRepository<PlanReplacement>
    {
        Task<PlanReplacement> GetByOldOfferingId(string oldOfferingId);
    }
}

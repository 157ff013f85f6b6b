/*
 * Declares two lookups of a client's current plan, one by phone number alone and one by phone
 * number plus offering, beside the base repository's members.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public interface ICurrentClientPlanRepository : IBaseRepository<CurrentClientPlan>
    {
        Task<CurrentClientPlan> GetClientPlanByPhoneNumber(string msisdn);
        Task<CurrentClientPlan> GetCurrentClientPlan(string phoneNumber, string offeringId);
    }
}

/*
 * Declares two updates of a client's current plan by msisdn and offering id. One returns a bool;
 * the other also takes a supplementary offering id and returns the CurrentClientPlan.
 */
using TorroRex.Entities.Database.Models;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IClientPlanService
    {
        Task<bool> UpdateClientCurrentPlan(string msisdn, string offeringId);
        Task<CurrentClientPlan> UpdateCurrentClientPlan(string msisdn, string offeringId, string suppOfferingId);
    }
}

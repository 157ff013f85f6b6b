/*
 * Declares PrimaryPlan lookups by offering id, id and PaymentType, and for the data, junior SIM
 * and multi-SIM plans. GetByOfferingId also has an overload that takes an isBlue flag.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IPrimaryPlanRepository : IBaseRepository<PrimaryPlan>
    {
        Task<PrimaryPlan> GetByOfferingId(string offeringId);
        Task<PrimaryPlan> GetDataPlan(PaymentType paymentType);
        Task<PrimaryPlan> GetJuniorSimPlan();
        /// <summary>
        /// canUseFreeSimPlan defaults to false when it is left out.
        /// </summary>
        Task<PrimaryPlan> GetMultiSimPlan(PaymentType paymentType, bool canUseFreeSimPlan = false);

        Task<PrimaryPlan> GetById(int id);

        Task<PrimaryPlan> Get(string offeringId);

        Task<PrimaryPlan> GetByOfferingId(string offeringId, bool isBlue);
    }
}

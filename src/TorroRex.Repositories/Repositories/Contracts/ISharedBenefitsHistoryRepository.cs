/*
 * Declares reads of shared benefit history: per offering and client within an effective and expiry
 * window, a filtered listing with totals, and details per client and number between two times.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface ISharedBenefitsHistoryRepository : IBaseRepository<SharedBenefitsHistory>
    {
        Task<IEnumerable<SharedBenefitsHistory>> GetBenefitHistory(string offeringId, int clientId, DateTime effectiveDate, DateTime expiryDate);
        Task<IEnumerable<SharedBenefitsHistory>> GetsharedBenefitsview(SharedBenefitsHistoryParameters parameters);
        /// <summary>
        /// Takes the same parameter type as the listing call, so a total can be computed for the
        /// same filter.
        /// </summary>
        Task<TotalsBase> GetBenefitsHistoryTotals(SharedBenefitsHistoryParameters parameters);
        Task<IEnumerable<SharedBenefitsHistory>> GetHistoryDetails(int clientId, string phoneNumber, DateTime startTime, DateTime endTime);
    }
}

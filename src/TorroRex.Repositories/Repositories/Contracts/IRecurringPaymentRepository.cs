/*
 * Declares recurring payment storage through IBaseRepository, with lookups by client, creator or
 * subscriber number and a soft delete by client id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IRecurringPaymentRepository : IBaseRepository<RecurringPayment>
    {
        /// <summary>
        /// The reference time comes in as a parameter and is not read inside, so the caller fixes
        /// which years count as previous.
        /// </summary>
        Task<IEnumerable<RecurringPayment>> GetAllActiveOfPreviousYears(DateTime now);
        Task<IEnumerable<RecurringPayment>> GetAllByClientId(int clientId);
        Task<IEnumerable<RecurringPayment>> GetAllByCreatorId(int creatorId);
        Task<RecurringPayment> GetByClientId(int clientId);
        Task<RecurringPayment> GetByMsisdn(string msisdn);
        Task<RecurringPayment> GetLatestByMsisdn(string msisdn);
        Task SoftDeleteByClientId(int clientId);
    }
}

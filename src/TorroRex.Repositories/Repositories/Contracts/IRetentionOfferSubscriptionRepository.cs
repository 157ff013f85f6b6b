/*
 * Declares retention offer subscription log storage, with a check for a subscription since a given
 * time by number and optional client id.
 */
using System;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IRetentionOfferSubscriptionRepository : IBaseRepository<RetentionOfferSubscriptionLog>
    {
        Task<bool> HasRecentSubscriptionAsync(string msisdn, int? clientId, DateTime since);
    }
}

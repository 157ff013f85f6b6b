/*
 * Adds Adjust event log queries to the base repository: one pending event by event name, client
 * and order; a listing driven by parameters; and a list driven by a callback request.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IAdjustEventRepository : IBaseRepository<AdjustEventLog>
    {
        Task<AdjustEventLog> GetPendingEvent(string adjustEvent, int clientId, int orderId);
        /// <summary>
        /// Returns TotalsBase&lt;AdjustEventLog&gt; instead of a bare list, so the rows come
        /// wrapped with that type's totals.
        /// </summary>
        Task<TotalsBase<AdjustEventLog>> GetEvents(AdjustEventsParameters parameters);
        Task<IEnumerable<AdjustEventLog>> GetUnsubmittedEvents(AdjustEventCallbackRequest request);
    }
}

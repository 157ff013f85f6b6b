/*
 * Adds BlueIDsTickets lookups keyed by msisdn. One returns a single ticket; the other returns a
 * list filtered by a confirmed flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IBlueIDsTicketsRepository : IBaseRepository<BlueIDsTickets>
    {
        Task<BlueIDsTickets> Get(string msisdn);
        Task<IEnumerable<BlueIDsTickets>> GetByMsidnAndStatus(string msisdn, bool isConfirmed);
    }
}

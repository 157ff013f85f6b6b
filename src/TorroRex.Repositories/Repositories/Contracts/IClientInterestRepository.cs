/*
 * Adds client interest operations to the base repository: ClientInterestView rows and raw
 * ClientInterest rows for a client, and deletes by a given set of records or by client id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IClientInterestRepository : IBaseRepository<ClientInterest>
    {
        Task<IEnumerable<ClientInterestView>> GetClientInterestsView(int clientId);
        Task<IEnumerable<ClientInterest>> GetClientsInterests(int clientId);
        Task Delete(IEnumerable<ClientInterest> clientInterests);
        Task DeleteByClient(int clientId);
    }
}

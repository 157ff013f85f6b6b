/*
 * Declares per-client address queries on top of the base repository. Every member except
 * ResetShippingAddress takes a clientId. Single lookups go by id or name, and list lookups cover
 * all, shipping or national addresses.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IClientAddressRepository : IBaseRepository<ClientAddress>
    {
        Task<ClientAddress> Get(int clientId, int id);
        Task<ClientAddress> Get(int clientId, string name);
        Task<IEnumerable<ClientAddress>> GetAll(int clientId);
        Task<ClientAddress> GetShippingAddress(int clientId);
        Task<IEnumerable<ClientAddress>> GetShippingAddresses(int clientId);
        Task<IEnumerable<ClientAddress>> GetNationalAddresses(int clientId);
        /// <summary>
        /// Takes the address records themselves, not a client id, so the caller has to load them
        /// first.
        /// </summary>
        Task ResetShippingAddress(IEnumerable<ClientAddress> addresses);

        Task<ClientAddress> GetLatestAddress(int clientId);

        Task<ClientAddress> GetNationalAddress(int clientId);
    }
}

/*
 * Declares client device details storage: lookup by client id or token, listing of all rows, and
 * deletion through a record.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public interface IClientDeviceDetailsRepository : IBaseRepository<ClientDeviceDetails>
    {
        Task<IEnumerable<ClientDeviceDetails>> GetByClientId(int clientId);
        Task<IEnumerable<ClientDeviceDetails>> GetAllClientDeviceDetails();
        Task<ClientDeviceDetails> GetByToken(string token);
        /// <summary>
        /// Takes the whole record rather than a token string, and returns a bool result to the
        /// caller.
        /// </summary>
        Task<bool> DeleteByToken(ClientDeviceDetails record);
    }
}

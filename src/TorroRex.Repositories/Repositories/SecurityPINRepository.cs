/*
 * Reads the security PIN record for a client.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class SecurityPINRepository : BaseRepository<SecurityPIN>, ISecurityPINRepository
    {
        public SecurityPINRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        /// <summary>
        /// There is no ordering or limit, so if a client has more than one row, the first one the
        /// database yields is used; a client with no row gives the default.
        /// </summary>
        public Task<SecurityPIN> GetByClientId(int clientId)
        {
            return _dataStore.QueryFirstOrDefault<SecurityPIN>("SELECT * FROM `SecurityPIN` WHERE `ClientId` = @clientId", new { clientId });
        }
    }
}

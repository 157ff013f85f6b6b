/*
 * Reads port-in requests: a client's latest one, and whether any request exists for a number.
 */
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Portability;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class NumberPortabilityRepository : BaseRepository<PortInRequest>, INumberPortabilityRepository
    {
        public NumberPortabilityRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<PortInRequest> GetLatestOrder(int clientId)
        {
            // The latest request is the one with the highest Id for the client.
            return _dataStore.QueryFirstOrDefault<PortInRequest>("SELECT * FROM `PortInRequest` WHERE `ClientId` = @clientId ORDER BY `Id` DESC LIMIT 1", new { clientId });
        }

        public async Task<bool> PortingForNumberExists(string msisdn)
        {
            // Any request for the number counts, whatever its state, so a COUNT above zero gives
            // true.
            return await _dataStore.ExecuteScalar<int>("SELECT COUNT(*) FROM `PortInRequest` WHERE `MSISDN` = @msisdn", new { msisdn }) > 0;
        }
    }
}

/*
 * Reads a client's game payments, for one game or for all games, highest Id first.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class BenefitGamePaymentRepository : BaseRepository<GamePayment>, IBenefitGamePaymentRepository
    {
        public BenefitGamePaymentRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<GamePayment>> GetGamePaymentHistory(int clientId, int gameId)
        {
            // gameId is compared with the GameConfigurationId column.
            return _dataStore.Query<GamePayment>(
                "SELECT * FROM `GamePayment` WHERE `ClientId` = @clientId AND `GameConfigurationId` = @gameId ORDER BY `Id` DESC", new { clientId, gameId });
        }

        public Task<IEnumerable<GamePayment>> GetClientPaymentHistory(int clientId)
        {
            // Uses the same ordering as the per-game query, without the game filter; a client with
            // no payments gives an empty sequence.
            return _dataStore.Query<GamePayment>("SELECT * FROM `GamePayment` WHERE `ClientId` = @clientId ORDER BY `Id` DESC", new { clientId });
        }
    }
}

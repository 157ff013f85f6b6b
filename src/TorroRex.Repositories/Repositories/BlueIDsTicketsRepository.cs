/*
 * Reads BlueIDsTickets rows by msisdn. It returns either the newest ticket for a number or all its
 * tickets with a given confirmation state.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class BlueIDsTicketsRepository : BaseRepository<BlueIDsTickets>, IBlueIDsTicketsRepository
    {
        public BlueIDsTicketsRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<BlueIDsTickets> Get(string msisdn)
        {
            // The highest Id counts as the latest ticket. A number with no tickets yields null.
            return _dataStore.QueryFirstOrDefault<BlueIDsTickets>("SELECT * FROM `BlueIDsTickets` WHERE `Msisdn` = @msisdn ORDER BY `Id` DESC LIMIT 1", new { msisdn });
        }

        public Task<IEnumerable<BlueIDsTickets>> GetByMsidnAndStatus(string msisdn, bool isConfirmed)
        {
            // No ORDER BY is given, so the rows come back in whatever order the database returns
            // them.
            return _dataStore.Query<BlueIDsTickets>("SELECT * FROM `BlueIDsTickets` WHERE `Msisdn` = @msisdn AND `IsConfirmed` = @isConfirmed", new { msisdn, isConfirmed });
        }
    }
}

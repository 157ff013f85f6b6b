/*
 * Fetches the configuration row for one kind of value-added service from the ValueAddedServices
 * table through the shared data store.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class ValueAddedServicesRepository : BaseRepository<ValueAddedServices>, IValueAddedServicesRepository
    {
        public ValueAddedServicesRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<ValueAddedServices> GetValueAdded(ValueAddedType serviceType)
        {
            // Several rows may share a service type; sorting by Id descending with LIMIT 1 picks
            // the highest Id, so if rows 3 and 7 both match, row 7 is returned.
            return _dataStore.QueryFirstOrDefault<ValueAddedServices>("SELECT * FROM `ValueAddedServices` WHERE `ServiceType` = @serviceType ORDER BY `Id` DESC LIMIT 1", new { serviceType });
        }
    }
}

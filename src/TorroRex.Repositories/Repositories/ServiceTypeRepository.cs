/*
 * Finds a service type by its string TypeId.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class ServiceTypeRepository : BaseRepository<ServiceType>, IServiceTypeRepository
    {
        public ServiceTypeRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        /// <summary>
        /// Without ordering, duplicate TypeIds would give whichever matching row the database
        /// returns first; no match gives the default.
        /// </summary>
        public Task<ServiceType> GetByTypeId(string typeId)
        {
            return _dataStore.QueryFirstOrDefault<ServiceType>("SELECT * FROM `ServiceType` WHERE `TypeId` = @typeId LIMIT 1", new { typeId });
        }
    }
}

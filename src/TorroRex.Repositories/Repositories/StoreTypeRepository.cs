/*
 * Adds a store type totals query on top of the generic repository.
 */
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.StoreTypeModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class StoreTypeRepository : BaseRepository<StoreType>, IStoreTypeRepository
    {
        public StoreTypeRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        /// <summary>
        /// This non-generic overload calls the base generic GetTotals with Id as the count column.
        /// </summary>
        public Task<StoreTypeTotals> GetTotals(StoreTypeParameters parameters)
        {
            return GetTotals<StoreTypeParameters, StoreTypeTotals>(parameters, "Id");
        }
    }
}

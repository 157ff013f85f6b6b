/*
 * Declares store data access: detail views for one store or all, a filtered grid with totals, city
 * and region lists, a mobile view and a soft delete.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.StoreModels.Mobile;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IStoreRepository : IBaseRepository<Store>
    {
        Task<StoreDetailView> GetDetails(int id);
        Task<IEnumerable<StoreDetailView>> GetDetails();
        Task<IEnumerable<StoreGridView>> GetGrid(StoreGridParameters parameters);
        /// <summary>
        /// Takes the same parameters as GetGrid, so totals can follow the same filter.
        /// </summary>
        Task<StoreTotals> GetStoreTotals(StoreGridParameters parameters);
        Task<IEnumerable<Store>> GetAllCities();
        Task<IEnumerable<Store>> GetAllRegions();
        Task<IEnumerable<Store>> GetStoreMobileView(StoreParameters parameters);
        /// <summary>
        /// Takes the whole Store entity, not an id.
        /// </summary>
        Task SoftDelete(Store store);
    }
}

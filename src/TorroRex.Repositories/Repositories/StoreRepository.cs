/*
 * Reads stores for a paged, searchable grid and for lists of cities, regions and store details.
 * Details is the shared base query, and both the grid list and its totals append GridFilter, so
 * counts and pages agree. SoftDelete flags a row instead of removing it, and every query here
 * except GetStoreMobileView relies on the IsDeleted condition to hide such rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.StoreModels.Mobile;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class StoreRepository : BaseRepository<Store>, IStoreRepository
    {
        /// <summary>
        /// The LEFT JOIN keeps stores whose type is missing, returning null type names for them.
        /// Every use of this string appends further conditions with AND.
        /// </summary>
        private const string Details = "SELECT s.*, t.`EnglishName` AS StoreTypeEnglishName, t.`ArabicName` AS StoreTypeArabicName FROM `Store` s LEFT JOIN `StoreType` t ON t.`Id` = s.`StoreTypeId` WHERE s.`IsDeleted` = 0";
        /// <summary>
        /// One search pattern is matched against the English name, the Arabic name and the English
        /// city; a null search skips the whole condition.
        /// </summary>
        private const string GridFilter = " AND (@search IS NULL OR s.`NameEN` LIKE @search OR s.`NameAR` LIKE @search OR s.`CityEN` LIKE @search)";

        public StoreRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<StoreDetailView> GetDetails(int id)
        {
            return _dataStore.QueryFirstOrDefault<StoreDetailView>(Details + " AND s.`Id` = @id", new { id });
        }

        public Task<IEnumerable<StoreDetailView>> GetDetails()
        {
            return _dataStore.Query<StoreDetailView>(Details);
        }

        public Task<IEnumerable<StoreGridView>> GetGrid(StoreGridParameters parameters)
        {
            // With no paging, int.MaxValue rows per page keeps the LIMIT clause valid. The offset
            // is computed as a long because page 2 with int.MaxValue per page would overflow int.
            // For example, Page 3 with PerPage 25 gives offset 50.
            var perPage = parameters.PerPage > 0 ? parameters.PerPage : int.MaxValue;
            return _dataStore.Query<StoreGridView>(Details + GridFilter + " ORDER BY s.`Id` LIMIT @perPage OFFSET @offset",
                new { search = Search(parameters), perPage, offset = (long)(Math.Max(parameters.Page, 1) - 1) * perPage });
        }

        public async Task<StoreTotals> GetStoreTotals(StoreGridParameters parameters)
        {
            // Counts over the same filtered query that GetGrid pages through, wrapped as a
            // subquery.
            var count = await _dataStore.ExecuteScalar<int>("SELECT COUNT(*) FROM (" + Details + GridFilter + ") x", new { search = Search(parameters) });
            // Page count rounds up, so 51 stores at 25 per page gives 3 pages.
            return new StoreTotals { Count = count, PageCount = parameters.PerPage > 0 ? (count + parameters.PerPage - 1) / parameters.PerPage : (count > 0 ? 1 : 0) };
        }

        private static string Search(StoreGridParameters parameters)
        {
            // Wraps the term in % for a contains match; a blank term becomes null, which
            // GridFilter treats as no search.
            return string.IsNullOrWhiteSpace(parameters.Search) ? null : $"%{parameters.Search}%";
        }

        public Task<IEnumerable<Store>> GetAllCities()
        {
            // Only the two city columns are selected, so the returned Store objects carry just
            // those fields, one per distinct pair.
            return _dataStore.Query<Store>("SELECT DISTINCT `CityEN`, `CityAR` FROM `Store` WHERE `IsDeleted` = 0 ORDER BY `CityEN`");
        }

        public Task<IEnumerable<Store>> GetAllRegions()
        {
            // Only the two region columns are selected, so the returned Store objects carry just
            // those fields, one per distinct pair.
            return _dataStore.Query<Store>("SELECT DISTINCT `RegionEN`, `RegionAR` FROM `Store` WHERE `IsDeleted` = 0 ORDER BY `RegionEN`");
        }

        public async Task<IEnumerable<Store>> GetStoreMobileView(StoreParameters parameters)
        {
            // Deleted stores are removed in memory, after the base GetAll has loaded its rows.
            return (await GetAll(parameters)).Where(s => !s.IsDeleted);
        }

        public Task SoftDelete(Store store)
        {
            // The passed object itself is flagged before saving, so the caller's instance also
            // shows IsDeleted.
            store.IsDeleted = true;
            return Update(store);
        }
    }
}

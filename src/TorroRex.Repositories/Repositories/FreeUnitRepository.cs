/*
 * Reads free units, alone or joined with their measure unit names, with an optional search and
 * paging. Counting is left to the inherited generic GetTotals.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.AccountModels;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class FreeUnitRepository : BaseRepository<FreeUnit>, IFreeUnitRepository
    {
        /// <summary>
        /// LEFT JOIN keeps free units with no measure unit, and their unit name columns come back
        /// null.
        /// </summary>
        private const string VIEW = "SELECT f.*, m.`NameEN` AS MeasureUnitNameEN, m.`NameAR` AS MeasureUnitNameAR FROM `FreeUnit` f LEFT JOIN `MeasureUnit` m ON m.`Id` = f.`MeasureUnitId`";

        public FreeUnitRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<FreeUnit> GetByTypeId(string typeId)
        {
            // The id is trimmed before matching, and a null id stays null.
            return _dataStore.QueryFirstOrDefault<FreeUnit>("SELECT * FROM `FreeUnit` WHERE `TypeId` = @typeId", new { typeId = typeId?.Trim() });
        }

        /// <summary>
        /// The new modifier hides the inherited GetAll. A call through a base class or base
        /// interface reference reaches the base version, not this view query.
        /// </summary>
        public new Task<IEnumerable<FreeUnitView>> GetAll()
        {
            return _dataStore.Query<FreeUnitView>(VIEW + " ORDER BY f.`Id`");
        }

        public Task<IEnumerable<FreeUnitView>> GetAll(FreeUnitViewParameters parameters)
        {
            var search = parameters?.Search;
            var perPage = parameters?.PerPage ?? 0;
            // When no search is given, @search IS NULL is true and turns the filter off. Otherwise
            // the search is matched as a substring against four columns.
            var sql = VIEW + " WHERE (@search IS NULL OR f.`TypeId` LIKE @like OR f.`TypeName` LIKE @like OR f.`NameEN` LIKE @like OR f.`NameAR` LIKE @like) ORDER BY f.`Id`";
            if (perPage > 0)
            {
                // Paging is added only for a positive page size. Otherwise all matching rows are
                // returned.
                sql += " LIMIT @perPage OFFSET @offset";
            }
            // The offset uses a page clamped to at least 1. Page 2 at 20 per page gives offset 20,
            // and null parameters give page 1, offset 0.
            return _dataStore.Query<FreeUnitView>(sql, new { search, like = $"%{search}%", perPage, offset = (System.Math.Max(parameters?.Page ?? 1, 1) - 1) * perPage });
        }

        public Task<TotalsBase> GetTotals(FreeUnitViewParameters parameters)
        {
            return GetTotals<FreeUnitViewParameters, TotalsBase>(parameters, "Id");
        }
    }
}

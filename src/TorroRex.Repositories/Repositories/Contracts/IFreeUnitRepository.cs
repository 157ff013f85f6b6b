/*
 * Adds free-unit queries to the base repository: a lookup by type id string, FreeUnitView listings
 * with or without parameters, and totals for the same parameters.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.AccountModels;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IFreeUnitRepository : IBaseRepository<FreeUnit>
    {
        Task<FreeUnit> GetByTypeId(string typeId);
        /// <summary>
        /// The new modifier hides the inherited GetAll of the same signature. Through this
        /// interface the call returns FreeUnitView rows, but through
        /// IBaseRepository&lt;FreeUnit&gt; it still reaches the base member.
        /// </summary>
        new Task<IEnumerable<FreeUnitView>> GetAll();
        Task<IEnumerable<FreeUnitView>> GetAll(FreeUnitViewParameters parameters);
        Task<TotalsBase> GetTotals(FreeUnitViewParameters parameters);
    }
}

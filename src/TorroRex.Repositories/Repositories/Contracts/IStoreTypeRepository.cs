/*
 * Declares store type storage through IBaseRepository, plus totals for a parameter set.
 */
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.StoreTypeModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IStoreTypeRepository : IBaseRepository<StoreType>
    {
        Task<StoreTypeTotals> GetTotals(StoreTypeParameters parameters);
    }
}

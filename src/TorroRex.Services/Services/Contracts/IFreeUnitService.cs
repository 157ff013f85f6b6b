/*
 * Manages free units with create, update, read and delete by id, and two GetAll overloads that
 * return FreeUnitView lists: one filtered by FreeUnitViewParameters and one with no arguments.
 */
using TorroRex.Entities.API.Models.AccountModels;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IFreeUnitService
    {
        Task<FreeUnitDTO> Create(CreateFreeUnitRequest freeUnit);
        Task Update(UpdateFreeUnitRequest freeUnit);
        Task<FreeUnitDTO> Get(int id);
        Task Delete(int id);
        Task<BaseListResponse<FreeUnitView>> GetAll(FreeUnitViewParameters parameters);
        Task<BaseListResponse<FreeUnitView>> GetAll();
        Task<TotalsBase> GetTotals(FreeUnitViewParameters parameters);
    }
}

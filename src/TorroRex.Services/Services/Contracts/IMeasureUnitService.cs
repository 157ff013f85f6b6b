/*
 * Measure unit create, read, update and delete, paged listing and totals. Create returns the
 * stored DTO, Update and Delete return only a task, and GetAll and GetTotals share one filter
 * parameter type.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.MeasureUnitModels;
using TorroRex.Entities.API.WebParams;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IMeasureUnitService
    {
        Task<MeasureUnitDTO> Create(CreateMeasureUnitRequest measureUnit);
        Task Update(UpdateMeasureUnitRequest measureUnit);
        Task<MeasureUnitDTO> Get(int id);
        Task Delete(int id);
        Task<BaseListResponse<MeasureUnitDTO>> GetAll(MeasureUnitParameters parameters);
        Task<TotalsBase> GetTotals(MeasureUnitParameters parameters);
    }
}

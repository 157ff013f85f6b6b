/*
 * Declares an awaited list, read, add, update, delete and totals contract for roaming tariffs.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.RoamingTariffModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IRoamingTariffService
    {
        Task<BaseListResponse<RoamingTariffView>> GetAll(RoamingTariffParameters parameters);
        /// <summary>
        /// This overload takes only a language and returns a single RoamingTariffDTO, not a paged
        /// list.
        /// </summary>
        Task<RoamingTariffDTO> GetAll(ServiceLanguage language);
        Task<RoamingTariffView> Get(int id);
        /// <summary>
        /// The acting user id is nullable here and in Add. Both return the resulting view.
        /// </summary>
        Task<RoamingTariffView> Update(UpdateRoamingTariffModel details, int? modifiedBy);
        Task<RoamingTariffView> Add(AddRoamingTariffModel tariff, int? AddedBy);
        Task Delete(int id);
        Task<RoamingTariffTotals> GetTotals(RoamingTariffParameters parameters);
    }
}

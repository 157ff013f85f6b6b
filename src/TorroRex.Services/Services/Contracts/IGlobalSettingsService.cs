/*
 * Manages global settings: create, update, read and delete by id, paged listing and totals, a
 * GetSettings map from SettingsType to a string value, and synchronous cache clearing.
 */
using TorroRex.Entities.API.Models.GlobalSettingsModels;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Enums;

namespace TorroRex.Services.Services.Contracts
{
    public interface IGlobalSettingsService
    {
        Task<GlobalSettingsDTO> Create(CreateGlobalSettingsRequest request);
        Task Update(UpdateGlobalSettingsRequest request);
        Task<GlobalSettingsDTO> Get(int id);
        Task<BaseListResponse<GlobalSettingsDTO>> GetAll(GlobalSettingsParameters parameters);
        Task<Dictionary<SettingsType, string>> GetSettings();
        Task<TotalsBase> GetTotals(GlobalSettingsParameters parameters);
        Task Delete(int id);
        void ClearCache();
        /// <summary>
        /// Clears only the named keys, whereas ClearCache takes no arguments.
        /// </summary>
        void ClearSelectedKeys(List<string> selectedKeys);
    }
}

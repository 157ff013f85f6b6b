/*
 * Declares the awaited create, update, delete, read and totals contract for recharge
 * denominations.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.RechargeDenominationModels;
using TorroRex.Entities.API.Models.RechargeDenominationModels.DTO;
using TorroRex.Entities.API.Models.RechargeDenominationModels.Requests;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IRechargeDenominationService
    {
        Task<RechargeDenominationDTO> Create(CreateRechargeDenominationRequest request);
        Task Update(UpdateRechargeDenominationRequest request);
        Task Delete(int id);
        Task<RechargeDenominationDTO> Get(int id);
        /// <summary>
        /// This GetAll overload takes filter parameters and returns the full DTOs. The overload
        /// below takes only a language and returns the mobile DTO shape instead.
        /// </summary>
        Task<BaseListResponse<RechargeDenominationDTO>> GetAll(RechargeDenominationParameters parameters);
        Task<BaseListResponse<RechargeDenominationMobileDTO>> GetAll(ServiceLanguage serviceLanguage);
        /// <summary>
        /// Totals take the same parameters type as the filtered GetAll, so a caller can pass one
        /// object to both.
        /// </summary>
        Task<RechargeDenominationTotals> GetRechargeDenominationTotals(RechargeDenominationParameters parameters);
    }
}

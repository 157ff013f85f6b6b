/*
 * Number-category mapping operations: one per-plan, per-language lookup returns a plain list of
 * mobile DTOs, while the admin side has paged listing, single fetch, add, update, delete and
 * totals that share one parameter type.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.MappingModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IMappingService
    {
        /// <summary>
        /// clientId is nullable, so callers may pass null for it.
        /// </summary>
        Task<List<NumberCategoryMobileDto>> GetNumberCategories(PrimaryPlan primaryPlan, ServiceLanguage language, int? clientId);
        Task<BaseListResponse<NumberCategoryMappingDto>> GetNumberCategories(NumberCategoryMappingParameters parameters);
        Task<NumberCategoryMappingDto> GetNumberCategoryMapping(int id);
        Task AddNumberCategoryMapping(NumberCategoryMappingRequest request);
        Task UpdateNumberCategoryMapping(NumberCategoryMappingRequest request);
        Task DeleteNumberCategoryMapping(int id);
        Task<TotalsBase> GetTotals(NumberCategoryMappingParameters parameters);
    }
}

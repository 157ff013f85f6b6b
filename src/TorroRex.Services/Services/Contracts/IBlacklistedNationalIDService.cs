/*
 * Declares create, read, update and delete for blacklisted national IDs, lookup by national ID,
 * totals for a grid and a yes-or-no blacklist check.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.BlacklistedNationalIDModels;
using TorroRex.Entities.API.WebParams.Base;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IBlacklistedNationalIDService
    {
        Task<BaseListResponse<BlacklistedNationalIDDTO>> GetAll();
        Task<BlacklistedNationalIDDTO> Get(int id);
        Task<BlacklistedNationalIDDTO> GetByNationalID(string nationalId);
        /// <summary>
        /// Create and Update take a nullable user id.
        /// </summary>
        Task<BlacklistedNationalIDDTO> Create(CreateBlacklistedNationalIDRequest request, int? userId);
        Task Update(UpdateBlacklistedNationalIDRequest request, int? userId);
        Task Delete(int id);
        Task<TotalsBase> GetBlackListedNationalIDTotals(WebParameters parameters);
        Task<bool> IsBlackListed(string nationalId);
    }
}

/*
 * Operator reads for mobile clients by language, which return OperatorDTO lists, and admin create,
 * update, delete, paged listing and totals, which work with OperatorData.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.OperatorModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IOperatorService
    {
        Task<BaseListResponse<OperatorDTO>> GetAll(ServiceLanguage language);
        /// <summary>
        /// Get takes only a language, as the first GetAll overload does, and returns the same list
        /// type.
        /// </summary>
        Task<BaseListResponse<OperatorDTO>> Get(ServiceLanguage language);
        Task<Operator> GetById(int id);
        Task<OperatorData> Create(OperatorRequest request);
        Task Update(OperatorRequest request);
        Task Delete(int id);
        Task<BaseListResponse<OperatorData>> GetAll(OperatorParameters parameters);
        Task<TotalsBase> GetOperatorTotals(OperatorParameters parameters);
    }
}

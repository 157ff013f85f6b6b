/*
 * Splits entertainment calls into admin create, update, read, delete, paging and totals over
 * EntertainmentParameters, and language-aware reads that return EntertainmentData lists or details
 * by id or type.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IEntertainmentService
    {
        Task<EntertainmentDTO> Create(EntertainmentRequest entertainment);
        Task Update(EntertainmentRequest newEntertainment);
        Task<EntertainmentDTO> Get(int id);
        Task<BaseListResponse<EntertainmentDTO>> GetAll(EntertainmentParameters parameters);
        Task<TotalsBase> GetTotals(EntertainmentParameters parameters);

        Task Delete(int id);
        /// <summary>
        /// The compiler selects this GetAll overload when the argument is a ServiceLanguage instead
        /// of EntertainmentParameters, and it returns EntertainmentData rather than
        /// EntertainmentDTO.
        /// </summary>
        Task<BaseListResponse<EntertainmentData>> GetAll(ServiceLanguage language);
        Task<EntertainmentDetailsDTO> GetEntertainmentDetails(int entertainmentId, ServiceLanguage language);
        Task<EntertainmentDetailsDTO> GetEntertainmentByType(EntertainmentType type, ServiceLanguage language);
    }
}

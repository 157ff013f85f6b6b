/*
 * Declares asynchronous create, update, delete and fetch of career vacancies, with paged listing
 * and totals over the same CareerVacancyParameters, and submission of an application. Create and
 * Update take a nullable id of the acting user, while Delete and Get take a vacancy id.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.CareerVacancyModels.DTO;
using TorroRex.Entities.API.Models.CareerVacancyModels.Requests;
using TorroRex.Entities.API.WebParams;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface ICareerVacancyService
    {
        Task<CareerVacancyExtendDTO> Create(CreateCareerVacancyRequest request, int? userId);
        Task Update(UpdateCareerVacancyRequest request, int? userId);
        Task Delete(int id);
        Task<CareerVacancyExtendDTO> Get(int id);
        Task<BaseListResponse<CareerVacancyExtendDTO>> GetAll(CareerVacancyParameters parameters);
        Task<TotalsBase> GetCareerVacancyTotals(CareerVacancyParameters parameters);
        Task SubmitApplication(SubmitApplicationRequest request);
    }
}

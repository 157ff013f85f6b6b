/*
 * Declares country create, read, update and delete, plus two GetAll overloads: one unfiltered and
 * one taking CountryParameters, which GetCountryTotals also takes. Create and Update both take a
 * CountryRequest.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.CountryModels;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface ICountryService
    {
        Task<BaseListResponse<CountryDTO>> GetAll();
        Task<CountryDTO> GetById(int id);
        Task<CountryDTO> Create(CountryRequest country);
        Task Update(CountryRequest country);
        Task Delete(int id);
        Task<BaseListResponse<CountryDTO>> GetAll(CountryParameters parameters);
        Task<TotalsBase> GetCountryTotals(CountryParameters parameters);
    }
}

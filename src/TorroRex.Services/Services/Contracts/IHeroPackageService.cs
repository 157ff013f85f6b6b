/*
 * Manages hero packages: create, update, read and delete by id, paged listing and totals over
 * HeroPackageViewParameters, and a language-aware list of active packages for mobile.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.HeroPackageModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IHeroPackageService
    {
        Task<HeroPackageDTO> Create(CreateHeroPackageRequest heroPackage);
        Task Update(UpdateHeroPackageRequest heroPackage);
        Task<HeroPackageDTO> Get(int id);
        Task Delete(int id);
        /// <summary>
        /// Returns the HeroPackage database entity rather than a DTO, unlike GetActive.
        /// </summary>
        Task<BaseListResponse<HeroPackage>> GetAll(HeroPackageViewParameters parameters);
        Task<BaseListResponse<MobileHeroPackageDTO>> GetActive(ServiceLanguage language);
        Task<TotalsBase> GetTotals(HeroPackageViewParameters parameters);
    }
}

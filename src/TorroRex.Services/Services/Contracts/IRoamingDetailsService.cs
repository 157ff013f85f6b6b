/*
 * Declares an awaited contract for roaming details. Update takes a request, Get returns the DTO,
 * and GetDetails returns a language-specific response.
 */
using TorroRex.Entities.API.Models.HeroPackageModels;
using TorroRex.Entities.API.Models.Master.Request;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IRoamingDetailsService
    {
        Task Update(UpdateRoamingDetailsRequest roamingDetailsRequest);
        Task<RoamingDetailsDTO> Get();
        Task<RoamingDetailsResponse> GetDetails(ServiceLanguage language);

    }
}

using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.SocialMediaDto;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    /// <summary>
    /// Declares one awaited lookup that returns a list of social media entries for a language.
    /// </summary>
    public interface ISocialMediaLookupService
    {
        Task<BaseListResponse<SocialMediaLookupDto>> GetAllSocialMediaLookup(ServiceLanguage serviceLanguage);
    }
}

/*
 * Turns stored social media lookup entries into DTOs: the repository is resolved once from the
 * service provider, and each call reads every entry and wraps the converted list in a list
 * response.
 */
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.SocialMediaDto;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;

namespace TorroRex.Services.Services
{
    public class SocialMediaLookupService : ISocialMediaLookupService
    {
        private readonly ISocialMediaLookupRepository _socialMediaLookupRepository;

        public SocialMediaLookupService(IServiceProvider serviceProvider)
        {
            // Resolved once here, so every call on this instance shares one repository.
            _socialMediaLookupRepository = serviceProvider.GetSocialMediaLookupRepository();
        }

        public async Task<BaseListResponse<SocialMediaLookupDto>> GetAllSocialMediaLookup(ServiceLanguage serviceLanguage)
        {
            var response = await _socialMediaLookupRepository.GetAll();
            // Each entity becomes one DTO built with the caller's language, keeping repository
            // order.
            return new BaseListResponse<SocialMediaLookupDto>(response.Select(c => {
                return new SocialMediaLookupDto(c, serviceLanguage);
            }).ToList());
        }
      
    }
}

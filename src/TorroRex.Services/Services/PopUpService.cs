/*
 * Returns a pop-up looked up by key, paired with a display status. The pop-up record goes through
 * the shared memory cache under a "PopUp:"-prefixed key, with absolute and sliding expiry in days
 * taken from configuration. The status is worked out again on every call. Only the vanity-numbers
 * key gets a status, based on whether any active, discounted number-category mapping exists.
 */
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Enums;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.PopUpModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Repositories;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class PopUpService : BaseService, IPopUpService
    {
        private readonly IPopUpRepository _popUpRepository;
        private readonly IMappingRepository _mappingRepository;

        public PopUpService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _popUpRepository = serviceProvider.GetPopUpRepository();
            _mappingRepository = serviceProvider.GetMappingRepository();
        }

        public async Task<PopUpDTO> GetByKey(string key)
        {
            string popUpDisplayStatus = null;

            var comboKey = $"PopUp:{key}";

            // Whatever the repository returns is stored, including null, so a missing pop-up is
            // also served from the cache until the entry expires.
            var queryResponse = await _cache.GetOrCreateAsync(comboKey, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_config.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_config.General.cachingSlidingExpirationDays));

                return await _popUpRepository.GetByKey(key);
            });

            // The status is kept out of the cache, so it follows the current mappings even while
            // the pop-up itself comes from the cache.
            popUpDisplayStatus = await GetPopUpStatus(key);

            return new PopUpDTO(queryResponse, popUpDisplayStatus);
        }
        private async Task<string> GetPopUpStatus(string key)
        {
            // The match ignores case, so "VanityNumbers" also matches; a null or unknown key gives
            // a null status.
            switch (key?.ToLowerInvariant())
            {
                case "vanitynumbers":
                    return await HandleVanityNumbersAsync();

                default:
                    return null;
            }
        }


        private async Task<string> HandleVanityNumbersAsync()
        {
            var request = new NumberCategoryMappingParameters
            {
                IsActive = true,
                hasDiscount = true
            };

            // One matching mapping is enough to give the Active description; with none, the
            // InActive description is returned.
            var hasVanity = (await _mappingRepository.GetAll(request)).Any();

            return hasVanity
                ? PopUpStatus.Active.GetDescription()
                : PopUpStatus.InActive.GetDescription();
        }
    }
}

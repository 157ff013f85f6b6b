/*
 * Provides create, read, update and delete for website metadata records, plus a cached list shaped
 * for one language. GetMetadataList caches the full repository list under one key shared by all
 * languages, then projects each item into a view for the requested language on every call. Create,
 * Update and Delete write to the repository and then evict that key, so the next list read reloads
 * everything. Errors during eviction are ignored. Get, GetAll and GetTotals read the repository
 * directly.
 */
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.WebsiteMetadataModels;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class WebsiteMetadataService : BaseService, IWebsiteMetadataService
    {
        #region Fields..

        private readonly IWebsiteMetadataRepository _websiteMetadataRepository;
        /// <summary>
        /// A single key holds the whole list. Language is applied after caching, so one entry
        /// serves every language.
        /// </summary>
        private const string WEBSITE_METADATA_KEY = "Website:website-metadata";

        #endregion

        public WebsiteMetadataService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _websiteMetadataRepository = serviceProvider.GetWebsiteMetadataRepository();
        }

        #region WebSite Metadata

        /// <summary>
        /// Builds the entity from the request, stores it and returns the stored result as a DTO. A
        /// null request throws NullRequest.
        /// </summary>
        public async Task<WebsiteMetadataDTO> Create(CreateWebsiteMetadataRequest request)
        {
            if (request is null)
            {
                throw new KSAException(KSAExceptionCode.General.NullRequest);
            }
            var websiteMetadata = new WebsiteMetadata(request);

            var result = await _websiteMetadataRepository.Add(websiteMetadata);
            try
            {
                _cache.Remove(key: WEBSITE_METADATA_KEY);
            }
            catch { }
            return new WebsiteMetadataDTO(result);
        }

        /// <summary>
        /// An unknown id throws WebsiteMetadataNotExist before anything is deleted or evicted.
        /// </summary>
        public async Task Delete(int id)
        {
            var websiteMetadataDB = await _websiteMetadataRepository.Find(id);
            if (websiteMetadataDB is null)
            {
                throw new KSAException(KSAExceptionCode.WebsiteMetadata.WebsiteMetadataNotExist);
            }

            await _websiteMetadataRepository.Delete(websiteMetadataDB);
            try
            {
                _cache.Remove(key: WEBSITE_METADATA_KEY);
            }
            catch { }
        }

        public async Task<WebsiteMetadataDTO> Get(int id)
        {
            var websiteMetadataDB = await _websiteMetadataRepository.Find(id);

            if (websiteMetadataDB is null)
            {
                throw new KSAException(KSAExceptionCode.WebsiteMetadata.WebsiteMetadataNotExist);
            }

            return new WebsiteMetadataDTO(websiteMetadataDB);
        }

        public async Task<BaseListResponse<WebsiteMetadataDTO>> GetAll(WebParameters parameters)
        {
            var result = await _websiteMetadataRepository.GetAll<WebParameters>(parameters);

            // Select is deferred, so the DTOs are created only when the sequence is enumerated.
            var resultResponse = result.Select(x => new WebsiteMetadataDTO(x));

            return new BaseListResponse<WebsiteMetadataDTO>(resultResponse);
        }

        public async Task<BaseListResponse<WebsiteMetadataView>> GetMetadataList(ServiceLanguage language)
        {
            var key = $"{WEBSITE_METADATA_KEY}";

            // On a miss the complete, unfiltered list is loaded and cached with absolute and
            // sliding lifetimes, both in days from configuration.
            var websiteMetadataList = await _cache.GetOrCreateAsync(key, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_config.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_config.General.cachingSlidingExpirationDays));

                return await _websiteMetadataRepository.GetAll();
            });

            // Language only shapes the views. For example, calls for two languages reuse the same
            // cached entities.
            var websiteMetadataView = websiteMetadataList.Select(x => new WebsiteMetadataView(x, language));

            return new BaseListResponse<WebsiteMetadataView>(websiteMetadataView);
        }

        public async Task<Entities.API.Models.Base.TotalsBase> GetTotals(WebParameters parameters)
        {
            // The repository computes the totals over the same parameters, counted on the Id
            // column.
            return await _websiteMetadataRepository.GetTotals<WebParameters, TotalsBase>(parameters, "Id");
        }

        public async Task Update(UpdateWebsiteMetadataRequest request)
        {
            if (request is null)
            {
                throw new KSAException(KSAExceptionCode.General.NullRequest);
            }

            var websiteMetadataDB = await _websiteMetadataRepository.Find(request.Id);

            if (websiteMetadataDB is null)
            {
                throw new KSAException(KSAExceptionCode.WebsiteMetadata.WebsiteMetadataNotExist);
            }

            // Request values are copied onto the loaded entity before it is saved. The list cache
            // is cleared only after the update returns, so a failed update leaves the cache as it
            // was.
            websiteMetadataDB.UpdateFields(request);

            await _websiteMetadataRepository.Update(websiteMetadataDB);
            try
            {
                _cache.Remove(key: WEBSITE_METADATA_KEY);
            }
            catch { }
        }

        #endregion
    }
}

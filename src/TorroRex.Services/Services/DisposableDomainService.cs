/*
 * Decides whether an email address uses a disposable domain by comparing the text after its last
 * "@" with a domain list from the repository. GetAll keeps that list in the shared memory cache
 * under one fixed key. As a result, IsDisposableEmail reads the database only when the cache entry
 * is missing or has expired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    public class DisposableDomainService : BaseService, IDisposableDomainService
    {
        private readonly IDisposableDomainRepository _disposableDomainRepository;
        /// <summary>
        /// Every call to GetAll uses this one key, so all callers share a single cached list.
        /// </summary>
        private const string DISPOSABLE_DOMAIN_KEY = "Disposable-Domains";
        public DisposableDomainService(IServiceProvider serviceProvider, IMemoryCache memoryCache)
            : base(serviceProvider, memoryCache)
        {
            _disposableDomainRepository = serviceProvider.GetDisposableDomainRepository();
        }

        public async Task<bool> IsDisposableEmail(string email)
        {
            var domain = email?.Split("@").LastOrDefault();
            if (string.IsNullOrEmpty(domain))
            {
                return false;
            }

            // The comparison ignores case, so "Mail.Test" matches a stored "mail.test".
            return (await GetAll()).Any(d => d.Domain.Equals(domain, System.StringComparison.OrdinalIgnoreCase));
        }

        public async Task<IEnumerable<DisposableDomain>> GetAll()
        {
            var cacheKey = DISPOSABLE_DOMAIN_KEY;
            return await _memoryCache.GetOrCreateAsync(cacheKey, async entry =>
            {
                // The entry is dropped once the absolute period ends, however often it is read,
                // and sooner if it goes unread for the sliding period.
                entry.AbsoluteExpirationRelativeToNow = System.TimeSpan.FromDays(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(System.TimeSpan.FromDays(_appSettings.General.cachingSlidingExpirationDays));
                return await _disposableDomainRepository.GetAll();
            });
        }
    }
}

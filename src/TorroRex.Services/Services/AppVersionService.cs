/*
 * Stores a minimum required app version for each client operating system and tells a caller
 * whether a given app version must update. AddOrReplaceRequiredAppVersion first validates the
 * whole incoming list. It then replaces the stored rows for each operating system and evicts that
 * system's cache entry. IsUpdateRequired reads through an in-memory cache keyed by APP_VERSION_KEY
 * plus the operating system name, so the next read after an edit reloads from the repository.
 * GetAppVersions lists the stored rows as DTOs without using the cache.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.AppVersionModels;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class AppVersionService : BaseService, IAppVersionService
    {
        private readonly IAppVersionRepository _mobileVersionRepository;

        /// <summary>
        /// The full cache key is this prefix plus the enum name, for example the prefix followed by
        /// "Android". The writer and the reader build the key the same way, so eviction hits the
        /// entry the reader created.
        /// </summary>
        private const string APP_VERSION_KEY = "Version:app-mobile-version#";
        public AppVersionService(IServiceProvider services, IMemoryCache memoryCache) : base(services, memoryCache)
        {
            _mobileVersionRepository = services.GetAppVersionRepository();
        }

        public async Task AddOrReplaceRequiredAppVersion(List<AppVersionModel> appVersionModels)
        {
            if (appVersionModels == null)
            {
                throw new KSAException(KSAExceptionCode.General.InvalidInput);
            }
            // All stored rows are loaded once, and the per-system filtering below works on this
            // result.
            var dbAppVersions = await _mobileVersionRepository.Get();
            // Every entry is validated before anything is written, so one malformed version
            // rejects the whole list and makes no partial changes.
            foreach (var appVersionModel in appVersionModels)
            {
                if (!string.IsNullOrEmpty(appVersionModel.MinimumRequiredVersion))
                {
                    Version? _minimumRequiredVersion = null;
                    // TryParse leaves the out value null on failure. It accepts two to four
                    // numeric parts, so "1.2" passes and "1" does not.
                    Version.TryParse(appVersionModel.MinimumRequiredVersion, out _minimumRequiredVersion);
                    if (_minimumRequiredVersion == null)
                    {
                        throw new KSAException(KSAExceptionCode.AppVersion.Invalid_Value_Min_Required_Version, "App version format must be {Major}.{Minor}.{Patch}", false);
                    }
                }
            }
            foreach (var appVersionModel in appVersionModels)
            {
                // Rows for the system are deleted even when the new value is empty. An empty
                // MinimumRequiredVersion therefore clears the requirement and adds nothing.
                var dbAppVersion = dbAppVersions.Where(mv => mv.OperatingSystem == appVersionModel.OperatingSystem);
                if ((dbAppVersion != null) && (dbAppVersion.Any()))
                    await _mobileVersionRepository.Delete(dbAppVersion);

                if (!string.IsNullOrEmpty(appVersionModel.MinimumRequiredVersion))
                {
                    AppVersion appVersion = new AppVersion()
                    {
                        MinimumRequiredVersion = appVersionModel.MinimumRequiredVersion, 
                        OperatingSystem = appVersionModel.OperatingSystem
                    };
                    await _mobileVersionRepository.Add(appVersion);
                }
                // The eviction runs for every entry, including cleared ones, so a stale minimum is
                // not served until it expires.
                _memoryCache.Remove(APP_VERSION_KEY + appVersionModel.OperatingSystem.ToString());
            }
        }

        public async Task<AppUpdateRequired> IsUpdateRequired(ClientOperatingSystem device, Version version, AndroidType androidType = AndroidType.Google)
        {
            bool isUpdateRequired = false;
            string cachingKey = APP_VERSION_KEY + device.ToString();
            // The repository is queried only on a cache miss. The entry then lives until the
            // absolute expiry or the sliding expiry, whichever comes first, both measured in days
            // from configuration.
            var minimumVersion = await _memoryCache.GetOrCreateAsync(cachingKey, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_configuration.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_configuration.General.cachingSlidingExpirationDays));                return await _mobileVersionRepository.GetByDevice(device);
            });
            if (minimumVersion == null || string.IsNullOrEmpty(minimumVersion.MinimumRequiredVersion))
            {
                isUpdateRequired = false;
            }
            else
            {
                Version? _minimumVersion = null;
                Version.TryParse(minimumVersion.MinimumRequiredVersion, out _minimumVersion);
                // For a stored minimum of 2.0.0 and a client at 1.9.5, CompareTo is positive and
                // an update is required. An equal version is not. An unparsable stored value
                // leaves _minimumVersion null, the comparison evaluates to false, and no update is
                // required.
                if (_minimumVersion?.CompareTo(version) > 0)
                {
                    isUpdateRequired = true;
                }
            }
            // On Android the AndroidType.Huawei case always reports no update, whatever the
            // version. Every other type keeps the computed result, and Google is the default.
            if (device == ClientOperatingSystem.Android)
            {
                switch (androidType)
                {
                    case AndroidType.Huawei:
                        isUpdateRequired = false;
                        break;
                    default:
                        // isUpdateRequired remains as it is
                        break;
                }
            }
            // "NOT SET" is reported when no minimum is stored. CurrentVersion echoes the version
            // the caller passed in.
            return new AppUpdateRequired() { UpdateRequired = isUpdateRequired, MinimumRequiredVersion = string.IsNullOrEmpty(minimumVersion?.MinimumRequiredVersion) ? "NOT SET" : minimumVersion.MinimumRequiredVersion, CurrentVersion = version.ToString() };

        }

        public async Task<BaseListResponse<AppVersionDTO>> GetAppVersions()
        {
            return new BaseListResponse<AppVersionDTO>(
            (await _mobileVersionRepository.Get()).Select(x => new AppVersionDTO(x)));
        }
    }
}

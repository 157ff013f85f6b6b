/*
 * Keeps a table of key/value settings in a repository and serves them either one record at a time
 * or, through GetSettings, as a dictionary built from a memory-cached copy of the whole table.
 * Create, Update and Delete each write through the repository first and then evict the one cache
 * entry under GLOBAL_SETTINGS_KEY, so the next GetSettings call reloads from storage. Eviction
 * errors are swallowed, so a completed write is still reported as done. ClearCache and
 * ClearSelectedKeys evict other entries from the same shared cache, pausing 100 ms after each
 * removal.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.GlobalSettingsModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Constants;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class GlobalSettingsService : BaseService, IGlobalSettingsService
    {
        #region Declaration
        private readonly IGlobalSettingsRepository _globalSettingsRepository;
        private readonly IPopUpRepository _popUpRepository;
        /// <summary>
        /// Cache key for the full settings list; GetSettings fills it and each write method removes
        /// it.
        /// </summary>
        private const string GLOBAL_SETTINGS_KEY = "GlobalSettings:get-all";
        #endregion

        #region  Constructors

        public GlobalSettingsService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _globalSettingsRepository = serviceProvider.GetGlobalSettingsRepository();
            _popUpRepository = serviceProvider.GetPopUpRepository();
        }
        #endregion

        #region Public Method

        //Create GlobalSettings And Add Suitable info to it
        public async Task<GlobalSettingsDTO> Create(CreateGlobalSettingsRequest settings)
        {
            // The entity returned by Add, rather than the request, is what gets mapped into the
            // returned DTO.
            var globalSettings = await _globalSettingsRepository.Add(new Settings()
            {
                Key = settings.Key,
                Value = settings.Value
            });
            try
            {
                _cache.Remove(GLOBAL_SETTINGS_KEY);
            }
            catch { }
            return new GlobalSettingsDTO(globalSettings);
        }

        //Update GlobalSettings
        public async Task Update(UpdateGlobalSettingsRequest settings)
        {
            // Zero is treated as a missing Id and is rejected before any repository call.
            if (settings.Id == 0)
            {
                throw new KSAException(KSAExceptionCode.Settings.Settings_Id_Required);
            }

            // Check Update GlobalSettings Object attritube And make sure it's exist else Throw Exception
            var globalSettings = await _globalSettingsRepository.Find(settings.Id);

            if (globalSettings == null)
            {
                throw new KSAException(KSAExceptionCode.Settings.Settings_Does_Not_Exist);

            }

            // Only Value is copied from the request; the stored Key stays as it was.
            globalSettings.Value = settings.Value;

            await _globalSettingsRepository.Update(globalSettings);
            try
            {
                _cache.Remove(GLOBAL_SETTINGS_KEY);
            }
            catch { }
        }


        // Get globalSettings by id 
        public async Task<GlobalSettingsDTO> Get(int id)
        {
            if (id == 0)
            {
                throw new KSAException(KSAExceptionCode.Settings.Settings_Id_Required);
            }

            var result = await _globalSettingsRepository.Find(id);
            // Throws instead of returning null, so callers get either a DTO or an exception.
            return result == null
                ? throw new KSAException(KSAExceptionCode.Settings.Settings_Does_Not_Exist)
                : new GlobalSettingsDTO(result);
        }

        // Get List of globalSettings by parameters passed
        public async Task<BaseListResponse<GlobalSettingsDTO>> GetAll(GlobalSettingsParameters parameters)
        {
            var globalSettings = await _globalSettingsRepository.GetAll(parameters);
            // If the repository returns null, the null-conditional passes null into
            // BaseListResponse rather than an empty sequence.
            return new BaseListResponse<GlobalSettingsDTO>(globalSettings?.Select(t => new GlobalSettingsDTO(t)));
        }

        public async Task<Dictionary<SettingsType, string>> GetSettings()
        {
            string key = $"{GLOBAL_SETTINGS_KEY}";
            // On a miss the factory loads every setting. The entry is dropped at the absolute
            // limit or after going unread for the sliding period, both in days from configuration;
            // with 1 and 7, for example, it lasts one day at most.
            var result = await _cache.GetOrCreateAsync(key, async (entry) =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_config.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_config.General.cachingSlidingExpirationDays));
                return await _globalSettingsRepository.GetAll();
            });
            // A new dictionary is built from the cached list on each call; Add throws if two
            // settings share the same SettingsType key.
            var result2 = new Dictionary<SettingsType, string>();
            result.ToList().ForEach(t => { result2.Add(t.Key, t.Value); });
            return result2;
        }

        // Get List of GlobalSettings totals and pages By parameters passed
        public async Task<TotalsBase> GetTotals(GlobalSettingsParameters parameters)
        {
            return await _globalSettingsRepository.GetTotals<GlobalSettingsParameters, TotalsBase>(parameters, "Id");
        }

        //Delete GlobalSettings Using their ids
        public async Task Delete(int id)
        {
            // Check Delete GlobalSettings Object attritube And make sure it's exist else Throw Exception
            var globalSettings = await _globalSettingsRepository.Find(id);
            // Any id, including zero, goes straight to Find; a null result becomes
            // Settings_Does_Not_Exist before anything is deleted.
            if (globalSettings == null)
            {
                throw new KSAException(KSAExceptionCode.Settings.Settings_Does_Not_Exist);
            }
            await _globalSettingsRepository.Delete(globalSettings);
            try
            {
                _cache.Remove(GLOBAL_SETTINGS_KEY);
            }
            catch { }
        }

        /// <summary>
        /// Removes every non-null key in AppConstants.ALL_CACHE_KEY, then one PopUp:{Key} entry per
        /// pop-up record, blocking the calling thread 100 ms after each removal; 10 constant keys
        /// and 5 pop-ups keep it busy for at least 1.5 seconds.
        /// </summary>
        public void ClearCache()
        {
            foreach (var key in AppConstants.ALL_CACHE_KEY)
            {
                if (key != null)
                {
                    _logger.LogTrace("Remove Key from Cache {key}", key);
                    _cache.Remove(key);
                    System.Threading.Thread.Sleep(100);
                }
            }
            // .Result waits synchronously on the repository call because this method is not async.
            var popUps = _popUpRepository.GetAll().Result;
            foreach (var item in popUps)
            {
                var key = $"PopUp:{item.Key}";
                _logger.LogTrace("Remove Key from Cache {key}", key);
                _cache.Remove(key);
                System.Threading.Thread.Sleep(100);
            }
        }
        public void ClearSelectedKeys(List<string> selectedKeys)
        {

            // A null list throws on Any(); an empty list does nothing, and null entries inside the
            // list are skipped.
            if (selectedKeys.Any())
            {
                foreach (var key in selectedKeys)
                {
                    if (key != null)
                    {
                        _logger.LogTrace("Remove selected key : {key}", key);
                        _cache.Remove(key);
                        System.Threading.Thread.Sleep(100);
                    }
                }
            }
        }
        #endregion
    }
}

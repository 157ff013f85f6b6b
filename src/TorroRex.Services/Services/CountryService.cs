/*
 * Serves the country list and keeps it in step with the database. GetAll reads the full table
 * through the memory cache, hides soft-deleted rows and puts country 1 first. Create, Update and
 * Delete write through the repository and then evict the single cache entry, so the next GetAll
 * reloads. Deletion is soft: it sets IsDeleted rather than removing the row. The parameterized
 * list and totals queries bypass the cache and force the not-deleted filter onto the caller's
 * parameters.
 */
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.CountryModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Common.Exceptions;

namespace TorroRex.Services.Services
{
    public class CountryService : BaseService, ICountryService
    {
        readonly ICountryRepository _countryRepository;
        /// <summary>
        /// One key holds the whole unfiltered table, deleted rows included, and every write path
        /// removes it.
        /// </summary>
        private const string COUNTRY_KEY = "Country:get-all#";
        public CountryService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _countryRepository = serviceProvider.GetCountryRepository();
        }

        public async Task<BaseListResponse<CountryDTO>> GetAll()
        {
            var cacheExitingKey = COUNTRY_KEY;

            return new BaseListResponse<CountryDTO>(MoveDefaultCountryToTheTop(
                (await _cache.GetOrCreateAsync(cacheExitingKey, async (entry) =>
                {
                    // The entry expires after the absolute period even if it is read often, and
                    // expires earlier if it goes unread for the sliding period; both periods come
                    // from config in days.
                    entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_config.General.cachingAbsoluteExpirationRelativeToNowDays);
                    entry.SetSlidingExpiration(TimeSpan.FromDays(_config.General.cachingSlidingExpirationDays));

                    return await _countryRepository.GetAll();
                }))
                .Where(o => o.IsDeleted is false).ToList())
                .Select(n => new CountryDTO(n)));
        }

        /// <summary>
        /// Example: ids [3, 1, 5] become [1, 3, 5]; when no country has id 1, the list is returned
        /// in its original order.
        /// </summary>
        private static List<Country> MoveDefaultCountryToTheTop(List<Country> dbCountries)
        {
            var defaultCountry = dbCountries.FirstOrDefault(x => x.Id == 1);

            if (defaultCountry is not null)
            {
                var index = dbCountries.IndexOf(defaultCountry);
                dbCountries.RemoveAt(index);
                // Prepend plus ToList produces another list rather than inserting into the
                // existing one.
                dbCountries = dbCountries.Prepend(defaultCountry).ToList();
            }

            return dbCountries;
        }

        public async Task<CountryDTO> GetById(int id)
        {
            return new CountryDTO(await _countryRepository.Find(id));
        }

        public async Task<CountryDTO> Create(CountryRequest country)
        {
            if (country is null)
            {
                throw new KSAException(KSAExceptionCode.General.RequestDataNull);
            }

            var newCountry = await _countryRepository.Add(
                new Country
                {
                    Id = country.Id,
                    NameAR = country.NameAR,
                    NameEN = country.NameEN,
                    IsGCCCountry = country.IsGCCCountry,
                    IsDeleted = false
                });

            // Eviction runs only after Add returns, and any error from it is swallowed so the
            // created country is still returned.
            try { _cache.Remove(COUNTRY_KEY); } catch (Exception) { }

            return new CountryDTO(newCountry);
        }

        public async Task Delete(int id)
        {
            var country = await _countryRepository.Find(id);
            if (country is null)
            {
                throw new KSAException(KSAExceptionCode.Country.CountryNotFound);
            }

            // Soft delete: the row stays, and GetAll filters it out once the cache has been
            // cleared below.
            country.IsDeleted = true;

            await _countryRepository.Update(country);

            try { _cache.Remove(COUNTRY_KEY); } catch (Exception) { }
        }

        public async Task<BaseListResponse<CountryDTO>> GetAll(CountryParameters parameters)
        {
            // This overwrites the caller's flag, so these queries never return deleted countries
            // whatever was requested; null parameters would throw here.
            parameters.IsDeleted = false;
            return new BaseListResponse<CountryDTO>((await _countryRepository.GetAll(parameters)).Select(country => new CountryDTO(country)));
        }

        public async Task<Entities.API.Models.Base.TotalsBase> GetCountryTotals(CountryParameters parameters)
        {
            parameters.IsDeleted = false;
            return await _countryRepository.GetTotals<CountryParameters, TotalsBase>(parameters, "Id");
        }

        public async Task Update(CountryRequest country)
        {
            if (country is null)
            {
                throw new KSAException(KSAExceptionCode.General.RequestDataNull);
            }

            // Every exception inside this block, including the not-found one thrown below, reaches
            // the caller as UpdateFailed carrying the original message, and in that case the cache
            // is left untouched.
            try
            {
                var dbCountry = await _countryRepository.Find(country.Id);
                if (dbCountry is null)
                {
                    throw new KSAException(KSAExceptionCode.Country.CountryNotFound);
                }

                dbCountry.NameAR = country.NameAR;
                dbCountry.NameEN = country.NameEN;
                dbCountry.IsGCCCountry = country.IsGCCCountry;

                await _countryRepository.Update(dbCountry);
            }
            catch (Exception ex)
            {
                throw new KSAException(KSAExceptionCode.Country.UpdateFailed, ex.Message);
            }

            try { _cache.Remove(COUNTRY_KEY); } catch (Exception) { }
        }
    }
}

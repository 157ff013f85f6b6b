/*
 * Manages roaming tariff rows, each pairing a country and an operator with bilingual service and
 * price texts. Add and Update resolve the country and operator ids through their services, copy
 * the trimmed English and Arabic names onto the row, and save it. Add, Update and Delete each drop
 * the shared cache entry afterwards. The mobile GetAll(language) reads the full list through that
 * cache and derives country and operator lists from it, while the admin GetAll, Get and GetTotals
 * go straight to the repository.
 */
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.RoamingTariffModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.API.WebParams.Mobile;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Comparers;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class RoamingTariffService : BaseService, IRoamingTariffService
    {
        private readonly IRoamingTariffRepository _tariffRepository;
        private readonly ICountryService _countryService;
        private readonly IOperatorService _operatorService;
        /// <summary>
        /// Single cache key for the whole tariff list. GetCachedRoamingTarrif fills it and each
        /// write removes it, so the next mobile read reloads from the repository.
        /// </summary>
        private const string ROAMING_TARRIF_KEY = "RoamingTarrif:RoamingTarrif-all";
        public RoamingTariffService(IServiceProvider serviceProvider, IMemoryCache memoryCache)
            : base(serviceProvider, memoryCache)
        {
            _tariffRepository = serviceProvider.GetRoamingTariffRepository();
            _countryService = serviceProvider.GetCountryService();
            _operatorService = serviceProvider.GetOperatorService();
        }

        public async Task<RoamingTariffView> Add(AddRoamingTariffModel tariff, int? addedBy)
        {
            if (tariff == null)
            {
                throw new KSAException(KSAExceptionCode.General.General06);
            }

            // A null CountryId or OperatorId is looked up as id 0. When a lookup returns null, the
            // matching name fields stay null while the ids are still stored as sent.
            var currentCountry = await _countryService.GetById(tariff.CountryId ?? 0);
            var currentOperator = await _operatorService.GetById(tariff.OperatorId ?? 0);

            var addedTariff = new RoamingTariff
            {
                CountryEN = currentCountry?.NameEN?.Trim(),
                CountryAR = currentCountry?.NameAR?.Trim(),

                CountryId = tariff.CountryId,
                OperatorId = tariff.OperatorId,

                OperatorEN = currentOperator?.NameEN?.Trim(),
                OperatorAR = currentOperator?.NameAR?.Trim(),

                ServiceEN = tariff.ServiceEN?.Trim(),
                ServiceAR = tariff.ServiceAR?.Trim(),

                PriceEN = tariff.PriceEN?.Trim(),
                PriceAR = tariff.PriceAR?.Trim()
            };

            // The view is built from the entity the repository returns, not from the local object.
            addedTariff = await _tariffRepository.Add(addedTariff, addedBy);

            // Removal runs only after the save, and any exception from it is swallowed so the
            // caller still gets the added tariff.
            try
            {
                _cache.Remove(
                    ROAMING_TARRIF_KEY
                );
            }
            catch { }

            return new RoamingTariffView(addedTariff);
        }

        public async Task<RoamingTariffView> Get(int id)
        {
            var tariff = await _tariffRepository.Find(id);

            // Get throws RoamingTariff01 for an unknown id rather than returning null.
            if (tariff == null)
            {
                throw new KSAException(KSAExceptionCode.RoamingTariff.RoamingTariff01);
            }

            return new RoamingTariffView(tariff);
        }

        /// <summary>
        /// Each call projects the cached, language-neutral list into the requested language. With
        /// no tariffs, the DTO is returned with its lists left at their defaults.
        /// </summary>
        public async Task<RoamingTariffDTO> GetAll(ServiceLanguage language)
        {
            var roamingTariffs = await GetCachedRoamingTarrif();

            var roamingTariffDTO = new RoamingTariffDTO();

            if (roamingTariffs is not null && roamingTariffs.Any())
            {
                roamingTariffDTO.RoamingTariffs = roamingTariffs.Select(tariff => new TariffDTO(tariff, language));

                // Produces one country entry per distinct Country text, taking IsGCCCountry from
                // the first tariff in the group. For example, three tariffs for one country with
                // two operators give one entry.
                roamingTariffDTO.Countries = roamingTariffDTO.RoamingTariffs
                                                .GroupBy(x => x.Country)
                                                .Select(tariff => new RoamingCountry
                                                {
                                                    Country = tariff.Key,
                                                    IsGCCCountry = tariff.First().IsGCCCountry
                                                })
                                                .OrderBy(x => x.Country);

                // Produces one entry per country and operator pair after removing duplicates as
                // RoamingTariffComparer.OperatorComparer judges them, sorted by country and then
                // by operator.
                roamingTariffDTO.Operators = roamingTariffDTO.RoamingTariffs
                    .Select(x => new OperatorDTO(x.Country, x.Operator))
                    .Distinct(RoamingTariffComparer.OperatorComparer)
                    .OrderBy(x => x.Country)
                    .ThenBy(x => x.Operator);
            }

            return roamingTariffDTO;
        }

        private static BaseRoamingTariffParameters SetFilters(MobileRoamingTariffParameters parameters, ServiceLanguage language)
        {
            var bParams = language == ServiceLanguage.English ?
                //English
                new BaseRoamingTariffParameters
                {
                    CountryEN = parameters.Country,
                    OperatorEN = parameters.Operator
                }
                :
                //Arabic
                new BaseRoamingTariffParameters
                {
                    CountryAR = parameters.Country,
                    OperatorAR = parameters.Operator
                };

            return bParams;
        }

        public async Task<BaseListResponse<RoamingTariffView>> GetAll(RoamingTariffParameters parameters)
        {
            var roamingTariffs = await _tariffRepository.GetAll(parameters);

            // A null repository result becomes an empty list, so the response always wraps a
            // sequence.
            var result = roamingTariffs?.Select(x => new RoamingTariffView(x)) ?? new List<RoamingTariffView>();

            return new BaseListResponse<RoamingTariffView>(result);
        }


        public async Task<RoamingTariffView> Update(UpdateRoamingTariffModel details, int? modifiedBy)
        {
            if (details == null)
            {
                throw new KSAException(KSAExceptionCode.General.General06);
            }

            // Throws RoamingTariff01 when no tariff has details.Id, before the country and
            // operator lookups run.
            var tariff = await _tariffRepository.Find(details.Id);

            if (tariff == null)
            {
                throw new KSAException(KSAExceptionCode.RoamingTariff.RoamingTariff01);
            }

            var currentCountry = await _countryService.GetById(details.CountryId ?? 0);
            var currentOperator = await _operatorService.GetById(details.OperatorId ?? 0);

            // Builds a fresh entity that keeps only the found Id, with names re-resolved from the
            // ids as in Add.
            var updatedTariff = new RoamingTariff
            {
                Id = tariff.Id,

                CountryEN = currentCountry?.NameEN?.Trim(),
                CountryAR = currentCountry?.NameAR?.Trim(),

                CountryId = details.CountryId,
                OperatorId = details.OperatorId,

                OperatorEN = currentOperator?.NameEN?.Trim(),
                OperatorAR = currentOperator?.NameAR?.Trim(),

                ServiceEN = details.ServiceEN?.Trim(),
                ServiceAR = details.ServiceAR?.Trim(),

                PriceEN = details.PriceEN?.Trim(),
                PriceAR = details.PriceAR?.Trim()
            };

            await _tariffRepository.Update(updatedTariff, modifiedBy);

            try
            {
                _cache.Remove(
                    ROAMING_TARRIF_KEY
                );
            }
            catch { }

            // The returned view reflects the object sent to the repository, not a reread of the
            // stored row.
            return new RoamingTariffView(updatedTariff);
        }


        public async Task Delete(int id)
        {
            var tarriff = await _tariffRepository.Find(id);

            if (tarriff == null)
            {
                throw new KSAException(KSAExceptionCode.RoamingTariff.RoamingTariff01);
            }

            // The cache is cleared only after the delete returns; if the delete throws, the
            // removal is skipped.
            await _tariffRepository.Delete(tarriff);

            try
            {
                _cache.Remove(
                    ROAMING_TARRIF_KEY
                );
            }
            catch { }
        }


        /// <summary>
        /// Counts come straight from the repository and are not cached.
        /// </summary>
        public Task<RoamingTariffTotals> GetTotals(RoamingTariffParameters parameters)
        {
            return _tariffRepository.GetRoamingTariffTotals(parameters);
        }

        /// <summary>
        /// Loads the entire tariff table on a cache miss and reuses it across requests and
        /// languages.
        /// </summary>
        private async Task<IEnumerable<RoamingTariffGridView>> GetCachedRoamingTarrif()
        {
            var key = ROAMING_TARRIF_KEY;
            var results = await _cache.GetOrCreateAsync(key, async entry =>
            {
                // Both lifetimes come from configuration in days, and the entry expires at
                // whichever comes first. For example, with 30 and 1, an entry unread for a day is
                // dropped, and any entry is dropped after 30 days.
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_config.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_config.General.cachingSlidingExpirationDays));

                return await _tariffRepository.GetAll();
            });
            return results;
        }
    }
}

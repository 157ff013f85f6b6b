/*
 * Serves the nationality list from one shared in-memory cache entry and uses it to look up, sort
 * and filter nationalities and to read or change a client's nationality. Every read goes through
 * GetCachedNationalities, which loads the whole list from the repository on a cache miss and keeps
 * it under a single fixed key. A client row stores the nationality's internal Id, while callers of
 * UpdateNationality supply a SematiNationalityId, so the service translates between the two. The
 * nationality whose SematiNationalityId is 113 is the default and is moved to the head of the
 * mobile listing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.NationalityModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.API.WebParams.Mobile;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    public class NationalityService : BaseService, INationalityService
    {
        private readonly INationalityRepository _nationalityRepository;
        private readonly IClientRepository _clientRepository;
        /// <summary>
        /// A fixed key, so all callers and all languages share one cached list.
        /// </summary>
        private const string NATIONALITY_KEY = "Nationality:get-all#";

        public NationalityService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider,
            memoryCache)
        {
            _nationalityRepository = serviceProvider.GetNationalityRepository();
            _clientRepository = serviceProvider.GetClientRepository();
        }

        public async Task<BaseListResponse<NationalityDTO>> GetAll(MobileNationalityParameters parameters,
            ServiceLanguage language)
        {
            var dbNationalities = await GetCachedNationalities();

            // parameters may be null; the name filter is then skipped and the full list is
            // returned.
            if (!string.IsNullOrWhiteSpace(parameters?.Name))
            {
                // Exact, case-sensitive match against the name in the requested language only.
                dbNationalities = dbNationalities.Where(n => language is ServiceLanguage.English
                    ? n.NameEN == parameters.Name
                    : n.NameAR == parameters.Name);
            }

            dbNationalities = dbNationalities.OrderBy(n => language is ServiceLanguage.English
                ? n.NameEN
                : n.NameAR);
            // Sorting runs before the move, so the default heads the list and the rest stay in
            // name order. For example, sorted [A, B, C] where B has SematiNationalityId 113
            // becomes [B, A, C]. If the name filter removed the default, the order is unchanged.
            dbNationalities = MoveDefaultNationalityToTheTop(dbNationalities.ToList());

            return new BaseListResponse<NationalityDTO>(dbNationalities.Select(n => new NationalityDTO(n, language)));
        }

        private static NationalityParameters SetFilters(MobileNationalityParameters parameters,
            ServiceLanguage language)
        {
            var webFilters = new NationalityParameters {SortDir = "ASC"};
            webFilters.StripPaging();

            if (language is ServiceLanguage.English)
            {
                webFilters.NameEN = parameters.Name;
                webFilters.Sort = "NameEN";
            }
            else
            {
                webFilters.NameAR = parameters.Name;
                webFilters.Sort = "NameAR";
            }

            return webFilters;
        }

        private static List<Nationality> MoveDefaultNationalityToTheTop(List<Nationality> dbNationalities)
        {
            // Only the first match is moved if several rows share that id.
            var defaultNationality =
                dbNationalities.FirstOrDefault(x => x.SematiNationalityId == 113);
            if (defaultNationality != null)
            {
                var defaultNationalityIndex = dbNationalities.IndexOf(defaultNationality);
                dbNationalities.RemoveAt(defaultNationalityIndex);
                // Prepend returns a new sequence, so the result is a new list rather than the
                // caller's list modified in place.
                dbNationalities = dbNationalities.Prepend(defaultNationality).ToList();
            }

            return dbNationalities;
        }

        /// <summary>
        /// Looks up by the internal Id and returns null when no row matches.
        /// </summary>
        public async Task<Nationality> Get(int id)
        {
            var nationalities = await GetCachedNationalities();

            return nationalities.FirstOrDefault(n => n.Id == id);
        }

        public async Task<SematiNationalityDTO> GetClientCurrentNationality(string clientEmail)
        {
            var client = await _clientRepository.GetClientByEmail(clientEmail);

            // The client is looked up first, so an unknown email is reported as ClientNotFound
            // before any nationality check.
            if (client == null) throw new KSAException(KSAExceptionCode.Client.ClientNotFound);

            var nationalities = await GetCachedNationalities();
            // client.Nationality holds the internal Id, not the SematiNationalityId.
            var nationality = nationalities.FirstOrDefault(n => n.Id == client.Nationality);

            if (nationality == null) throw new KSAException(KSAExceptionCode.Client.NotValidNationalityId);

            // The DTO is always built in English, whatever language the caller uses.
            return new SematiNationalityDTO(nationality, ServiceLanguage.English);
        }

        public async Task UpdateNationality(string clientEmail, int? sematiNationalityId, string iqamaId)
        {
            var client = await _clientRepository.GetClientByEmail(clientEmail);

            if (client == null) throw new KSAException(KSAExceptionCode.Client.ClientNotFound);

            // When no SematiNationalityId is given, the stored nationality is left as it is, but
            // the client is still saved below.
            if (sematiNationalityId.HasValue)
            {
                var nationalities = await GetCachedNationalities();
                var nationality = nationalities.FirstOrDefault(n =>
                    n.SematiNationalityId == sematiNationalityId);

                if (nationality == null)
                    throw new KSAException(KSAExceptionCode.Client.NotValidNationalityId);

                client.Nationality = nationality.Id;
            }

            // A null or empty value leaves the stored NationalityId unchanged.
            if (!string.IsNullOrEmpty(iqamaId)) client.NationalityId = iqamaId;

            await _clientRepository.Update(client);
        }

        private async Task<IEnumerable<Nationality>> GetCachedNationalities()
        {
            var key = NATIONALITY_KEY;

            // With CachingEnableFreeCache on, the entry is evicted on every call, so each call
            // reloads the list from the repository.
            if (_config.General.CachingEnableFreeCache) _cache.Remove(key);

            var dbNationalities = await
                _cache.GetOrCreateAsync(key, async entry =>
                {
                    // Both an absolute and a sliding lifetime, in days, are set; the entry expires
                    // at whichever comes first.
                    entry.AbsoluteExpirationRelativeToNow =
                        TimeSpan.FromDays(_config.General.cachingAbsoluteExpirationRelativeToNowDays);
                    entry.SetSlidingExpiration(TimeSpan.FromDays(_config.General.cachingSlidingExpirationDays));

                    var nationalities = await _nationalityRepository.GetAll();

                    return nationalities;
                });

            return dbNationalities;
        }

        public async Task<Nationality> GetBySematiNationalityId(int sematiNationalityId)
        {
            var nationalities = await GetCachedNationalities();

            // Returns null when no row has that SematiNationalityId.
            return nationalities?.FirstOrDefault(c => c.SematiNationalityId == sematiNationalityId);
        }

        public async Task<Nationality> GetDefaultNationality()
        {
            var nationalities = await GetCachedNationalities();

            return nationalities?.FirstOrDefault(c => c.SematiNationalityId == 113);
        }
    }
}

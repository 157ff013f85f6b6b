/*
 * Manages recharge denominations (create, update, delete, lookup by id, filtered listing, mobile
 * listing and totals) on top of a repository and an in-memory cache that holds the full list.
 * Lookups by id and the mobile listing read through GetCachedRechargeDenominations, which loads
 * every row under one fixed key. Each write goes to the repository first and then removes that
 * key, so the next cached read reloads from the repository. The filtered listing and the totals
 * skip the cache and pass their parameters straight to the repository.
 */
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.RechargeDenominationModels.DTO;
using TorroRex.Entities.API.Models.RechargeDenominationModels.Requests;
using TorroRex.Entities.API.Models.RechargeDenominationModels;
using TorroRex.Entities.API.WebParams;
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
    public class RechargeDenominationService : BaseService, IRechargeDenominationService
    {
        private readonly IRechargeDenominationRepository _rechargeDenominationRepository;
        /// <summary>
        /// Resolves to "RechargeDenomination:RechargeDenomination-all". One key covers the whole
        /// list, so every write has to invalidate this key.
        /// </summary>
        private const string RECHARGE_DENOMINATIONS_KEY = nameof(RechargeDenomination) + ":" + nameof(RechargeDenomination) + "-all";


        /// <summary>
        /// The memory cache goes to the base class, which provides the _memoryCache and _config
        /// used below. The repository is taken from the service provider.
        /// </summary>
        public RechargeDenominationService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _rechargeDenominationRepository = serviceProvider.GetRechargeDenominationRepository();
        }

        public async Task<RechargeDenominationDTO> Create(CreateRechargeDenominationRequest request)
        {
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.General.NullModel);
            }

            // Denomination is rounded to two decimals before saving, so an input of 10.456 is
            // stored as 10.46.
            RechargeDenomination model = new RechargeDenomination()
            {
                Denomination = Math.Round(request.Denomination, 2),
                ValidityEN = request.ValidityEN,
                ValidityAR = request.ValidityAR
            };
            model = await _rechargeDenominationRepository.Add(model);
            // Removing the key makes the next cached read include the new row. Any exception from
            // the removal is swallowed, so a completed add is still returned as success.
            try
            {
                _memoryCache.Remove(RECHARGE_DENOMINATIONS_KEY);
            }
            catch
            {

            }
            return new RechargeDenominationDTO(model);
        }

        public async Task Delete(int id)
        {
            // The id is matched against the cached list, which is loaded from the repository on a
            // cache miss. An id that is not in that list raises DenominationNotFound.
            var rechargeDenominations = await GetCachedRechargeDenominations();
            var rechargeDenomination = rechargeDenominations.FirstOrDefault(r => r.Id == id);
            if (rechargeDenomination == null)
            {
                throw new KSAException(KSAExceptionCode.RechargeDenomination.DenominationNotFound);
            }
            // The repository receives the entity instance held in the cached list.
            await _rechargeDenominationRepository.Delete(rechargeDenomination);
            try
            {
                _memoryCache.Remove(RECHARGE_DENOMINATIONS_KEY);
            }
            catch
            {

            }
        }

        public async Task<RechargeDenominationDTO> Get(int id)
        {
            var rechargeDenominations = await GetCachedRechargeDenominations();
            var rechargeDenomination = rechargeDenominations.FirstOrDefault(r => r.Id == id);
            if (rechargeDenomination == null)
            {
                throw new KSAException(KSAExceptionCode.RechargeDenomination.DenominationNotFound);
            }

            return new RechargeDenominationDTO(rechargeDenomination);
        }

        public async Task<BaseListResponse<RechargeDenominationDTO>> GetAll(RechargeDenominationParameters parameters)
        {
            // The repository applies the filter parameters, and each returned row is wrapped in a
            // RechargeDenominationDTO.
            var rechargeDenominations = await _rechargeDenominationRepository.GetAll(parameters);
            if (parameters == null)
            {
                throw new KSAException(KSAExceptionCode.RechargeDenomination.InvalidSearchParams);
            }
            return new BaseListResponse<RechargeDenominationDTO>(rechargeDenominations.Select(rd => new RechargeDenominationDTO(rd)));
        }

        /// <summary>
        /// Builds a cached listing sorted by ascending Denomination, with each row mapped for the
        /// given language. A null or empty list gives an empty response.
        /// </summary>
        public async Task<BaseListResponse<RechargeDenominationMobileDTO>> GetAll(ServiceLanguage serviceLanguage)
        {
            var rechargeDenominations = await GetCachedRechargeDenominations();
            if (rechargeDenominations == null || !rechargeDenominations.Any())
            {
                return new BaseListResponse<RechargeDenominationMobileDTO>();
            }
            return new BaseListResponse<RechargeDenominationMobileDTO>(rechargeDenominations.OrderBy(rd => rd.Denomination).Select(rd => new RechargeDenominationMobileDTO(rd, serviceLanguage)));
        }

        public async Task Update(UpdateRechargeDenominationRequest request)
        {
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.General.NullModel);
            }

            // The entity found here is the instance held in the cache. Its fields are changed on
            // that object before the repository update, and then the key is removed.
            var rechargeDenominations = await GetCachedRechargeDenominations();
            var rechargeDenomination = rechargeDenominations.FirstOrDefault(r => r.Id == request.Id);
            if (rechargeDenomination == null)
            {
                throw new KSAException(KSAExceptionCode.RechargeDenomination.DenominationNotFound);
            }

            // The same two-decimal rounding as Create, so 5.004 becomes 5.00.
            rechargeDenomination.Denomination = Math.Round(request.Denomination, 2);
            rechargeDenomination.ValidityEN = request.ValidityEN;
            rechargeDenomination.ValidityAR = request.ValidityAR;

            await _rechargeDenominationRepository.Update(rechargeDenomination);
            try
            {
                _memoryCache.Remove(RECHARGE_DENOMINATIONS_KEY);
            }
            catch
            {

            }
        }

        public async Task<RechargeDenominationTotals> GetRechargeDenominationTotals(RechargeDenominationParameters parameters)
        {
            if (parameters == null)
            {
                throw new KSAException(KSAExceptionCode.RechargeDenomination.InvalidSearchParams);
            }
            // The parameters and the "Id" argument are passed unchanged to the repository's
            // generic totals query.
            var totals = await _rechargeDenominationRepository.GetTotals<RechargeDenominationParameters, RechargeDenominationTotals>(parameters, "Id");
            return totals;
        }

        /// <summary>
        /// GetOrCreateAsync runs the factory only when the key is missing. The entry is evicted by
        /// whichever limit comes first. For example, with an absolute limit of 7 days and a sliding
        /// limit of 1 day, the entry is dropped after one day without reads or after 7 days in
        /// total.
        /// </summary>
        private async Task<IEnumerable<RechargeDenomination>> GetCachedRechargeDenominations()
        {
            string cacheKey = RECHARGE_DENOMINATIONS_KEY;
            var rechargeDenominations = await _memoryCache.GetOrCreateAsync(cacheKey, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_config.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_config.General.cachingSlidingExpirationDays));
                return await _rechargeDenominationRepository.GetAll();
            });
            return rechargeDenominations;
        }
    }
}

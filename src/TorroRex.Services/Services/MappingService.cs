/*
 * Serves number category mappings: a client-facing list of active tiers with localized names,
 * prices and commitments, plus admin listing, lookup, add, update and delete. Writes first
 * validate discounts, which also sets each entry's HasDiscount. They then go to the mapping
 * repository and finally remove the shared cache entry under MAPPING_KEY, ignoring any failure
 * there. The client-facing list reads the active mappings from the repository on each call.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Enums;
using TorroRex.Services.Base;
using TorroRex.Common.Exceptions;
using TorroRex.Services.Services.Contracts;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.MappingModels;
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Services.Services
{
    public class MappingService : BaseService, IMappingService
    {
        private readonly IMappingRepository _mappingRepository;
        private readonly ICommitmentRepository _commitmentRepository;
        private readonly IClientRepository _clientRepository;
        private const string MAPPING_KEY = "Mapping:mapping-all";

        public MappingService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _mappingRepository = serviceProvider.GetMappingRepository();
            _commitmentRepository = serviceProvider.GetCommitmentRepository();
            _clientRepository = serviceProvider.GetClientRepository();
        }

        /// <summary>
        /// Guests see only the Standard tier. Each tier is paired with the plan's first non-free
        /// commitment for that tier, or null when there is none.
        /// </summary>
        public async Task<List<NumberCategoryMobileDto>> GetNumberCategories(PrimaryPlan primaryPlan, ServiceLanguage language, int? clientId)
        {
            var categories = await GetCachedActiveNumberCategoryMapping();
            Client c = clientId == null ? null : await _clientRepository.Find((int)clientId);
            // The client is null when no clientId is given, so the IsGuestClient extension's
            // handling of null decides whether anonymous callers are treated as guests.
            bool isGuest = c.IsGuestClient();
            var finalCategories = isGuest ? categories.Where(x => x.Category == NumberTiers.Standard) : categories;
            var commitments = await _commitmentRepository.GetByPlan(primaryPlan.Id);
            // Changes the caller's plan object: All, or any value for a guest, becomes Standard.
            // For example, a plan set to All yields IsDefaultTier true only on the Standard entry.
            primaryPlan.DefaultVanityLevel = primaryPlan.DefaultVanityLevel == NumberTiers.All || isGuest ? NumberTiers.Standard : primaryPlan.DefaultVanityLevel;
            return finalCategories.Select(c =>
              new NumberCategoryMobileDto
              {
                  Id = c.Id,
                  DisplayName = language == ServiceLanguage.English ? c.DisplayNameEN : c.DisplayNameAR,
                  Category = c.Category,
                  Price = c.Price,
                  HasDiscount = c.HasDiscount,
                  OldPrice = c.OldPrice,
                  IsDefaultTier = primaryPlan.DefaultVanityLevel == c.Category,
                  AmountBeforeDiscount = c.AmountBeforeDiscount,
                  Commitment = CommitmentDto.setValue(commitments.FirstOrDefault(com => com.NumberTier == c.Category && !com.IsFree), language),
              }).ToList();
        }

        public async Task<BaseListResponse<NumberCategoryMappingDto>> GetNumberCategories(NumberCategoryMappingParameters parameters)
        {
            var mappings = await _mappingRepository.GetAll<NumberCategoryMappingParameters>(parameters);

            return new BaseListResponse<NumberCategoryMappingDto>(mappings.Select(c => new NumberCategoryMappingDto(c)));
        }

        /// <summary>
        /// Throws NoMappingFound when the id has no mapping, instead of returning null.
        /// </summary>
        public async Task<NumberCategoryMappingDto> GetNumberCategoryMapping(int id)
        {
            var mapping = await _mappingRepository.Find(id);
            if (mapping == null)
            {
                throw new KSAException(KSAExceptionCode.Mapping.NoMappingFound);
            }

            return new NumberCategoryMappingDto(mapping);
        }

        public async Task AddNumberCategoryMapping(NumberCategoryMappingRequest request)
        {
            if (request == null || request.Mappings.Count == 0)
            {
                throw new KSAException(KSAExceptionCode.General.InvalidRequest);
            }

            // Grouping by Tier yields fewer groups than entries when a tier repeats. For example,
            // three entries with tiers A, B, A give two groups and are rejected.
            if (request.Mappings.GroupBy(m => m.Tier).Count() != request.Mappings.Count)
            {
                throw new KSAException(KSAExceptionCode.Mapping.DuplicateMappingCategories);
            }

            ValidateNumberCategoryMappings(request.Mappings);
            await _mappingRepository.AddNumberCategoryMapping(request.Mappings);
            // The database write has already succeeded at this point. A failed cache removal is
            // swallowed, so the write stands and only the cached copy may be stale.
            try
            {
                TorroRex.Common.Caching.Cache.Remove(MAPPING_KEY);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs the same discount validation as add, but without the duplicate-tier check.
        /// </summary>
        public async Task UpdateNumberCategoryMapping(NumberCategoryMappingRequest request)
        {
            if (request == null || request.Mappings.Count == 0)
            {
                throw new KSAException(KSAExceptionCode.General.InvalidRequest);
            }

            ValidateNumberCategoryMappings(request.Mappings);
            await _mappingRepository.UpdateNumberCategoryMapping(request.Mappings);
            try
            {
                TorroRex.Common.Caching.Cache.Remove(MAPPING_KEY);
            }
            catch
            {
            }
        }

        public async Task DeleteNumberCategoryMapping(int id)
        {
            // Looked up first so that a missing id gives NoMappingFound before any delete is
            // attempted.
            var mapping = await _mappingRepository.Find(id);
            if (mapping == null)
            {
                throw new KSAException(KSAExceptionCode.Mapping.NoMappingFound);
            }

            await _mappingRepository.DeleteNumberCategoryMapping(id);
            try
            {
                TorroRex.Common.Caching.Cache.Remove(MAPPING_KEY);
            }
            catch
            {
            }
        }
        public async Task<TotalsBase> GetTotals(NumberCategoryMappingParameters parameters)
        {
            return await _mappingRepository.GetTotals<NumberCategoryMappingParameters, TotalsBase>(parameters, "Id");
        }

        private async Task<IEnumerable<NumberCategoryMapping>> GetCachedActiveNumberCategoryMapping()
        {
            return await _mappingRepository.GetActiveNumberCategories();
        }

        /// <summary>
        /// Normalizes, then checks, HasDiscount on each entry in place. AmountBeforeDiscount 0
        /// forces false and never throws. Price 80 against 100 forces true and passes. Price 120
        /// against 100 keeps the caller's flag and passes if it is false. Price 100 against 100
        /// with the flag true throws InvalidDiscount, because a discount must lower the price.
        /// </summary>
        private void ValidateNumberCategoryMappings(List<NumberCategoryMappingDto> mappings)
        {
            foreach (var m in mappings)
            {
                if (m.AmountBeforeDiscount == 0)
                {
                    m.HasDiscount = false;
                }
                else if (m.Price < m.AmountBeforeDiscount)
                {
                    m.HasDiscount = true;
                }

                if (m.Price >= m.AmountBeforeDiscount && m.HasDiscount == true)
                {
                    throw new KSAException(KSAExceptionCode.General.InvalidDiscount);
                }
            }
        }
    }
}

/*
 * Manages value-added service records through a repository and keeps a per-type memory cache in
 * step with them. GetValueAdded reads one record per ValueAddedType under a key built from
 * VALUE_ADDED_KEY plus the type name, and loads from the repository on a miss. Create, Update and
 * Delete write through the repository first and then evict the keys for the affected types, so the
 * next read reloads. Listing, totals and the type list skip the cache. Repository failures in
 * these writes are rethrown as KSAException carrying the inner message.
 */
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.ValueAddedInfo;
using TorroRex.Entities.API.WebParams;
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
    public class ValueAddedService : BaseService, IValueAddedService
    {
        private readonly IValueAddedServicesRepository _valueAddedRepository;

        /// <summary>
        /// Prefix for per-type cache keys, with the enum name appended: a type named X gives
        /// "Value-Added:get#X". GetValueAdded and every eviction must build the key the same way,
        /// or evictions miss the cached entry.
        /// </summary>
        protected const string VALUE_ADDED_KEY = "Value-Added:get#";

        public ValueAddedService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider,
            memoryCache)
        {
            _valueAddedRepository = serviceProvider.GetVoiceMailRepository();
        }

        /// <summary>
        /// Returns the repository's filtered rows as response models, one per row in repository
        /// order, without using the cache.
        /// </summary>
        public async Task<BaseListResponse<ValueAddedResponse>> GetAll(ValueAddedParameters parameters)
        {
            var valueAddedResponseFromDb = await _valueAddedRepository.GetAll<ValueAddedParameters>(parameters);

            var valueAddedResponse = valueAddedResponseFromDb.Select(x =>
            {
                return new ValueAddedResponse(x);
            }).ToList();

            return new BaseListResponse<ValueAddedResponse>(valueAddedResponse);
        }

        /// <summary>
        /// Overwrites both information texts and the service type of an existing record, and stamps
        /// the modifier and the local time. A null request throws NullRequest and an unknown id
        /// throws ValueAddedDoesNotExist, both before anything changes.
        /// </summary>
        public async Task Update(UpdateValueAddedRequest updateValueAdded, int currentUser)
        {
            if (updateValueAdded is null)
            {
                throw new KSAException(KSAExceptionCode.General.NullRequest);
            }

            var valueAddedDb = await _valueAddedRepository.Find(updateValueAdded.Id);

            if (valueAddedDb is null)
            {
                throw new KSAException(KSAExceptionCode.ValueAdded.ValueAddedDoesNotExist);
            }

            try
            {
                valueAddedDb.ModifiedDate = DateTime.Now;
                valueAddedDb.ModifiedBy = currentUser;
                valueAddedDb.InformationAr = updateValueAdded.InformationAr;
                valueAddedDb.InformationEn = updateValueAdded.InformationEn;
                // The type is captured before it is overwritten so the entry under the old type
                // can also be evicted. If a record moves from type A to type B, the cached entries
                // for both A and B would otherwise stay stale.
                var oldServiceType = valueAddedDb.ServiceType;
                valueAddedDb.ServiceType = updateValueAdded.ServiceType;

                await _valueAddedRepository.Update(valueAddedDb);

                // Eviction errors are swallowed here, so an update that is already saved is not
                // reported as failed.
                try
                {
                    _memoryCache.Remove($"{VALUE_ADDED_KEY}{updateValueAdded.ServiceType}");
                    _memoryCache.Remove($"{VALUE_ADDED_KEY}{oldServiceType}");
                }
                catch (Exception)
                {

                }

            }
            catch (Exception ex)
            {
                // Any failure in the repository update surfaces as UpdateValueAddedFailed,
                // carrying only the inner message.
                throw new KSAException(KSAExceptionCode.ValueAdded.UpdateValueAddedFailed, ex.Message);
            }
        }

        public async Task<ValueAddedResponse> Create(CreateValueAdded createValueAdded, int currentUser)
        {
            if (createValueAdded is null)
            {
                throw new KSAException(KSAExceptionCode.General.NullRequest);
            }

            try
            {
                var valueAddedDb = new ValueAddedServices
                {
                    AddedBy = currentUser,
                    AddedDate = DateTime.Now,
                    InformationAr = createValueAdded.InformationAr,
                    InformationEn = createValueAdded.InformationEn,
                    ServiceType = createValueAdded.ServiceType
                };

                // Eviction runs only after the add returns, so a failed insert leaves the cache
                // untouched.
                var valueAddedRepo = await _valueAddedRepository.Add(valueAddedDb);
                try
                {
                    _memoryCache.Remove($"{VALUE_ADDED_KEY}{createValueAdded.ServiceType}");
                }
                catch (Exception)
                {

                }
                return new ValueAddedResponse(valueAddedRepo);
            }
            catch (Exception ex)
            {
                throw new KSAException(KSAExceptionCode.ValueAdded.ValueAddedCreation, ex.Message);
            }
        }

        /// <summary>
        /// On a miss the factory loads the record for the type and caches it with an absolute and a
        /// sliding lifetime, both in days from configuration; whichever runs out first ends the
        /// entry. The cached value is the repository entity, and a fresh response is wrapped around
        /// it on every call.
        /// </summary>
        public async Task<ValueAddedResponse> GetValueAdded(ValueAddedType ServiceType)
        {
            var key = $"{VALUE_ADDED_KEY}{ServiceType}";

            return new ValueAddedResponse(await _memoryCache.GetOrCreateAsync(key, async entry =>
                             {
                                 entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_config.General.cachingAbsoluteExpirationRelativeToNowDays);
                                 entry.SetSlidingExpiration(TimeSpan.FromDays(_config.General.cachingSlidingExpirationDays));

                                 return await _valueAddedRepository.GetValueAdded(ServiceType);
                             }));

        }

        /// <summary>
        /// Lists every declared ValueAddedType value in declaration order, whatever data is stored.
        /// </summary>
        public ValueAddedType[] GetTypes()
        {
            return Enum.GetValues(typeof(ValueAddedType)).Cast<ValueAddedType>().ToArray();
        }

        public async Task Delete(int Id)
        {
            var valueAddedDb = await _valueAddedRepository.Find(Id);

            if (valueAddedDb is null)
            {
                throw new KSAException(KSAExceptionCode.ValueAdded.ValueAddedDoesNotExist);
            }

            try
            {
                await _valueAddedRepository.Delete(valueAddedDb);
                try
                {
                    // The key comes from the type on the entity loaded before the delete.
                    _memoryCache.Remove($"{VALUE_ADDED_KEY}{valueAddedDb.ServiceType}");
                }
                catch (Exception)
                {

                }
            }
            catch (Exception ex)
            {
                throw new KSAException(KSAExceptionCode.ValueAdded.ValueAddedDoesNotExist, ex.Message);
            }
        }

        /// <summary>
        /// The repository computes the totals over the same parameters, counted on the Id column.
        /// </summary>
        public async Task<Entities.API.Models.Base.TotalsBase> GetValueAddedTotals(ValueAddedParameters parameters)
        {
            return await _valueAddedRepository.GetTotals<ValueAddedParameters, TotalsBase>(parameters, "Id");
        }
    }
}

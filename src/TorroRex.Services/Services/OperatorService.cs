/*
 * Serves operator records, keeping one memory-cache entry that holds the whole operator table for
 * the non-roaming listing. Reads go through that cache, straight to the repository, or through the
 * repository's filter parameters. Create, update and delete write to the repository first and then
 * evict the cache entry, so the next cached listing reloads the changed rows.
 */
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.OperatorModels;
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
    public class OperatorService : BaseService, IOperatorService
    {
        private readonly IOperatorRepository _operatorRepository;
        /// <summary>
        /// One key holds the entire table for every language, since the language is only applied
        /// when entities are mapped after the cache read.
        /// </summary>
        private const string OPERATOR_KEY = "Operator:operator-all#";
        public OperatorService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _operatorRepository = serviceProvider.GetOperatorRepository();
        }

        public async Task<BaseListResponse<OperatorDTO>> GetAll(ServiceLanguage language)
        {
            var key = OPERATOR_KEY;
            // The cached value is the raw entity list, including deleted and roaming rows, so the
            // filter and DTO mapping run again on every call.
            return new BaseListResponse<OperatorDTO>((await _cache.GetOrCreateAsync<IEnumerable<Operator>>(key, async (entry) =>
            {
                // The entry expires when either limit is hit first: with a 1-day sliding and 7-day
                // absolute window, an entry unread for a day is dropped, and one read daily is
                // still dropped after 7 days.
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_config.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_config.General.cachingSlidingExpirationDays));
                return await _operatorRepository.GetAll();
            } ))
                .Where(o => !o.IsDeleted && !o.IsRoaming)
                .Select(x => new OperatorDTO(x,language)));
        }
        
        public async Task<BaseListResponse<OperatorDTO>> Get(ServiceLanguage language)
        {
            // Roaming operators skip the cache, so this list always reflects the repository,
            // including unsaved-to-cache changes.
            return new BaseListResponse<OperatorDTO>((await _operatorRepository.GetAll())
                .Where(o => !o.IsDeleted && o.IsRoaming)
                .Select(x => new OperatorDTO(x,language)));
        }

        public async Task<Operator> GetById(int id) => await _operatorRepository.Find(id);

        public async Task<OperatorData> Create(OperatorRequest request)
        {
            if (request == null)
                throw new KSAException(KSAExceptionCode.General.OperatorRequired);

            // New operators always start not deleted, and the id comes from the request rather
            // than being generated here.
            var operatorData = await _operatorRepository.Add(new Operator { Id = request.Id, NameAR = request.NameAR, NameEN = request.NameEN, HuaweiId= request.HuaweiId,IsRoaming=request.IsRoaming,IsDeleted=false });

            try
            {
                // Eviction runs after the add, and any failure in it is swallowed so the saved
                // operator is still returned.
                _cache.Remove(OPERATOR_KEY);
            }
            catch { }

            return new OperatorData(operatorData);
        }
        

        public async Task Update(OperatorRequest request)
        {
            if (request == null)
                throw new KSAException(KSAExceptionCode.General.OperatorRequired);

            try
            {
                // Any exception from the lookup, the not-found check or the save is rethrown below
                // as one exception carrying the original message.
                var data = await _operatorRepository.Find(request.Id);

                if (data == null)
                    throw new KSAException(KSAExceptionCode.Operator.OperatorNotFound);


                data.NameAR = request.NameAR;
                data.NameEN = request.NameEN;
                data.HuaweiId = request.HuaweiId;
                // IsDeleted is not copied, so an update never restores a soft-deleted operator.
                data.IsRoaming=request.IsRoaming;

                await _operatorRepository.Update(data);
            }
            catch (Exception ex)
            {
                throw new KSAException(KSAExceptionCode.Country.CountryNotUpdated, ex.Message, false);
            }

            try
            {
                _cache.Remove(OPERATOR_KEY);
            }
            catch { }
        }

        public async Task Delete(int id)
        {
            var operatorData = await _operatorRepository.Find(id);

            if (operatorData == null)
                throw new KSAException(KSAExceptionCode.Operator.OperatorNotFound);

            // Soft delete: the row stays in the repository and the listings filter it out by this
            // flag.
            operatorData.IsDeleted = true;
            await _operatorRepository.Update(operatorData);

            try
            {
                // Needed because the cached list still holds this row with its old flag until the
                // entry is evicted.
                _cache.Remove(OPERATOR_KEY);
            }
            catch { }
        }

        public async Task<BaseListResponse<OperatorData>> GetAll(OperatorParameters parameters)
        {
            // Overwrites the caller's parameter object, so deleted rows are never listed whatever
            // the caller sent.
            parameters.IsDeleted = false;

            return new BaseListResponse<OperatorData>((await _operatorRepository.GetAll(parameters))
            .Select(country => new OperatorData(country)));
        }

        public async Task<TotalsBase> GetOperatorTotals(OperatorParameters parameters)
        {
            // Forced the same way as the listing so the totals count the same rows it returns.
            parameters.IsDeleted = false;
            return await _operatorRepository.GetTotals< OperatorParameters, TotalsBase>(parameters, "Id");
        }


    }
}

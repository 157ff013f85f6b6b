/*
 * Manages free-unit definitions and keeps TypeId unique among them. Create refuses a TypeId the
 * repository already returns, and Update refuses one that belongs to a different unit. Writes trim
 * the four text fields, copy the measure, division, flag and order fields from the request, and
 * then hand the entity to the repository. Reads wrap the result in a FreeUnitDTO or return view
 * lists, and lookups by id raise FreeUnitNotFound when the repository returns null.
 */
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Enums;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.AccountModels;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class FreeUnitService : BaseService, IFreeUnitService
    {
        private readonly IFreeUnitRepository _freeUnitRepository;
        public FreeUnitService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _freeUnitRepository = serviceProvider.GetFreeUnitRepository();
        }

        public async Task<FreeUnitDTO> Create(CreateFreeUnitRequest freeUnit)
        {
            if (freeUnit == null)
                throw new KSAException(KSAExceptionCode.General.ValueRequired);
            // The duplicate check runs before Add. A non-null unit for this TypeId means the type
            // is already defined.
            if (await _freeUnitRepository.GetByTypeId(freeUnit.TypeId) != null)
                throw new KSAException(KSAExceptionCode.FreeUnit.FreeUnitAlreadyExist);
            var dbFreeUnit = await _freeUnitRepository.Add(new FreeUnit()
            {
                TypeId = freeUnit.TypeId?.Trim(),
                TypeName = freeUnit.TypeName?.Trim(),
                NameEN = freeUnit.NameEN?.Trim(),
                NameAR = freeUnit.NameAR?.Trim(),
                MeasureUnitId = freeUnit.MeasureUnitId,
                Division = freeUnit.Division,
                IsUnlimited = freeUnit.IsUnlimited,
                IsUnlimitedExpirationDate = freeUnit.IsUnlimitedExpirationDate,
                PrepaidOrder = freeUnit.PrepaidOrder,
                PostpaidOrder = freeUnit.PostpaidOrder,
                MBBOrder = freeUnit.MBBOrder,
                GuestOrder = freeUnit.GuestOrder
            });

            return new FreeUnitDTO(dbFreeUnit);
        }

        public async Task Update(UpdateFreeUnitRequest freeUnit)
        {
            if (freeUnit == null)
                throw new KSAException(KSAExceptionCode.General.ValueRequired);
            // The unit is loaded first, so an unknown id reports FreeUnitNotFound even when its
            // TypeId would also clash.
            var dbFreeUnit = await _freeUnitRepository.Find(freeUnit.Id);
            if (dbFreeUnit == null) throw new KSAException(KSAExceptionCode.FreeUnit.FreeUnitNotFound);
            var sameType = await _freeUnitRepository.GetByTypeId(freeUnit.TypeId);
            // A unit may keep its own TypeId. If unit 5 holds "X" and is updated with "X", the
            // lookup returns unit 5 and the update passes; if the lookup returns unit 7, the
            // update is refused.
            if (sameType != null && sameType.Id != dbFreeUnit.Id)
                throw new KSAException(KSAExceptionCode.FreeUnit.FreeUnitAlreadyExist);

            // This is a full overwrite, unlike the FAQ and tag updates: a text field sent as null
            // becomes null on the stored unit.
            dbFreeUnit.TypeId = freeUnit.TypeId?.Trim();
            dbFreeUnit.TypeName = freeUnit.TypeName?.Trim();
            dbFreeUnit.NameEN = freeUnit.NameEN?.Trim();
            dbFreeUnit.NameAR = freeUnit.NameAR?.Trim();
            dbFreeUnit.MeasureUnitId = freeUnit.MeasureUnitId;
            dbFreeUnit.Division = freeUnit.Division;
            dbFreeUnit.IsUnlimited = freeUnit.IsUnlimited;
            dbFreeUnit.IsUnlimitedExpirationDate = freeUnit.IsUnlimitedExpirationDate;
            dbFreeUnit.PrepaidOrder = freeUnit.PrepaidOrder;
            dbFreeUnit.PostpaidOrder = freeUnit.PostpaidOrder;
            dbFreeUnit.MBBOrder = freeUnit.MBBOrder;
            dbFreeUnit.GuestOrder = freeUnit.GuestOrder;

            await _freeUnitRepository.Update(dbFreeUnit);
        }

        public async Task<FreeUnitDTO> Get(int id)
        {
            var dbFreeUnit = await _freeUnitRepository.Find(id);
            if (dbFreeUnit == null) throw new KSAException(KSAExceptionCode.FreeUnit.FreeUnitNotFound);
            return new FreeUnitDTO(dbFreeUnit);
        }

        public async Task<BaseListResponse<FreeUnitView>> GetAll()
        {
            // Returns every unit's view with no filter; the overload below applies view
            // parameters.
            return new BaseListResponse<FreeUnitView>(await _freeUnitRepository.GetAll());
        }

        public async Task<BaseListResponse<FreeUnitView>> GetAll(FreeUnitViewParameters parameters)
        {
            return new BaseListResponse<FreeUnitView>(await _freeUnitRepository.GetAll(parameters));
        }

        public async Task Delete(int id)
        {
            // An unknown id raises FreeUnitNotFound instead of passing silently.
            var dbFreeUnit = await _freeUnitRepository.Find(id);
            if (dbFreeUnit == null) throw new KSAException(KSAExceptionCode.FreeUnit.FreeUnitNotFound);

            await _freeUnitRepository.Delete(dbFreeUnit);
        }

        public async Task<TotalsBase> GetTotals(FreeUnitViewParameters parameters)
        {
            return await _freeUnitRepository.GetTotals(parameters);
        }
    }
}

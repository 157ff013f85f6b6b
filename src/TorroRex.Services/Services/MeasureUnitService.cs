/*
 * Creates, updates, deletes and reads measure units through the measure unit repository and
 * returns them as DTOs. Update, delete and single get each load the entity first and throw
 * MeasureUnitNotFound when the id is unknown, so callers get one error code for a missing unit.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Services.Base;
using TorroRex.Common.Exceptions;
using TorroRex.Services.Services.Contracts;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.MeasureUnitModels;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Services.Services
{
    public class MeasureUnitService : BaseService, IMeasureUnitService
    {
        private readonly IMeasureUnitRepository _measureUnitRepository;

        public MeasureUnitService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _measureUnitRepository = serviceProvider.GetMeasureUnitRepository();
        }

        /// <summary>
        /// Copies the four request fields into a new entity and builds the DTO from what the
        /// repository's Add returns, not from the request.
        /// </summary>
        public async Task<MeasureUnitDTO> Create(CreateMeasureUnitRequest measureUnit)
        {
            if (measureUnit == null)
            {
                throw new KSAException(KSAExceptionCode.General.InvalidRequest);
            }

            return new MeasureUnitDTO(await _measureUnitRepository.Add(new MeasureUnit
            {
                UnitCode = measureUnit.UnitCode,
                NameEN = measureUnit.NameEN,
                NameAR = measureUnit.NameAR,
                HuaweiUnitName = measureUnit.HuaweiUnitName
            }));
        }

        public async Task Update(UpdateMeasureUnitRequest measureUnit)
        {
            if (measureUnit == null)
            {
                throw new KSAException(KSAExceptionCode.General.InvalidRequest);
            }

            var mu = await _measureUnitRepository.Find(measureUnit.Id);
            if (mu == null)
            {
                throw new KSAException(KSAExceptionCode.MeasureUnit.MeasureUnitNotFound);
            }

            // All four fields are overwritten with the request's values, so a request must carry
            // every field, not just the changed ones.
            mu.HuaweiUnitName = measureUnit.HuaweiUnitName;
            mu.UnitCode = measureUnit.UnitCode;
            mu.NameEN = measureUnit.NameEN;
            mu.NameAR = measureUnit.NameAR;

            await _measureUnitRepository.Update(mu);
        }

        public async Task Delete(int id)
        {
            var mu = await _measureUnitRepository.Find(id);
            if (mu == null)
            {
                throw new KSAException(KSAExceptionCode.MeasureUnit.MeasureUnitNotFound);
            }

            await _measureUnitRepository.Delete(mu);
        }

        public async Task<MeasureUnitDTO> Get(int id)
        {
            // Same not-found rule as update and delete, written as a null-coalescing throw.
            var mu = await _measureUnitRepository.Find(id)
                ?? throw new KSAException(KSAExceptionCode.MeasureUnit.MeasureUnitNotFound);
            return new MeasureUnitDTO(mu);
        }

        public async Task<BaseListResponse<MeasureUnitDTO>> GetAll(MeasureUnitParameters parameters)
        {
            var list = await _measureUnitRepository.GetAll(parameters);

            // A null list from the repository becomes an empty response instead of a null or an
            // exception.
            if (list == null)
                return new BaseListResponse<MeasureUnitDTO>();

            return new BaseListResponse<MeasureUnitDTO>(list.Select(x => new MeasureUnitDTO(x)));
        }

        public async Task<TotalsBase> GetTotals(MeasureUnitParameters parameters)
        {
            // Counts come straight from the repository for the same filter parameters that GetAll
            // takes, with "Id" passed as the generic call's string argument.
            return await _measureUnitRepository.GetTotals<MeasureUnitParameters, TotalsBase>(parameters, "Id");
        }
    }
}

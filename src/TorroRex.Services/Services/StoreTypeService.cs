/*
 * Manages store type records by checking inputs and mapping requests onto StoreType entities with
 * audit fields. Persistence goes through a store type repository, which is resolved once from the
 * service provider and shared by every method. Results are wrapped in StoreTypeDTO. Create and
 * Update stamp UTC times, and Update and Delete load the record first and raise a not-found error
 * when it is missing. List and totals queries pass their filter parameters straight to the
 * repository.
 */
using TorroRex.Entities.API.Models.StoreTypeModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Services.Services
{
    public class StoreTypeService : BaseService, IStoreTypeService
    {
        private readonly IStoreTypeRepository _storeTypeRepository;

        public StoreTypeService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _storeTypeRepository = serviceProvider.GetStoreTypeRepository();
        }

        #region Public Methods

        /// <summary>
        /// Both the added and modified audit pairs get the same user and the same UTC moment at
        /// creation, so a null userId leaves AddedBy and ModifiedBy both null.
        /// </summary>
        public async Task<StoreTypeDTO> Create(CreateStoreTypeRequest request, int? userId)
        {
            if (request == null)
            {
                // A null request reuses the parameters-is-null error code rather than a
                // create-specific one.
                throw new KSAException(KSAExceptionCode.General.StoreTypeParametersIsNull);
            }

            //convert from request to database model
            StoreType storeTypeEntity = new StoreType
            {
                AddedBy = userId,
                AddedDate = DateTime.UtcNow,
                ModifiedBy=userId,
                ModifiedDate=DateTime.UtcNow,
                EnglishName=request.EnglishName,
                ArabicName=request.ArabicName,
                Status=request.Status
            };

            //add storeType in database
            storeTypeEntity = await _storeTypeRepository.Add(storeTypeEntity);

            // The DTO is built from the entity returned by Add, so any values the repository fills
            // in, such as the generated key, show up in the result.
            return new StoreTypeDTO(storeTypeEntity);
        }

        /// <summary>
        /// There is no existence check here, unlike Update and Delete, so the repository result
        /// goes straight into the StoreTypeDTO constructor.
        /// </summary>
        public async Task<StoreTypeDTO> Get(int id)
        {
            var storeTypeEntity = await _storeTypeRepository.Get(id);

            return new StoreTypeDTO(storeTypeEntity);
        }

        public async Task<BaseListResponse<StoreTypeDTO>> GetAll(StoreTypeParameters parameters)
        {
            if (parameters == null)
            {
                throw new KSAException(KSAExceptionCode.General.StoreTypeParametersIsNull);
            }

            var storeTypes = await _storeTypeRepository.GetAll(parameters);

            // Each entity is projected to a DTO and materialized with ToList before it is wrapped
            // in the list response.
            var serviceModel = storeTypes.Select(st => 
            new StoreTypeDTO(st)).ToList();
            return new BaseListResponse<StoreTypeDTO>(serviceModel);
        }

        public async Task<StoreTypeTotals> GetTotals(StoreTypeParameters parameters)
        {
            if (parameters == null)
            {
                throw new KSAException(KSAExceptionCode.General.StoreTypeParametersIsNull);
            }

            // Totals are returned exactly as the repository computes them, with no mapping.
            var storeTypeTotals = await _storeTypeRepository.GetTotals(parameters);

            return storeTypeTotals;
        }

        public async Task<StoreTypeDTO> Update(UpdateStoreTypeRequest request, int? userId)
        {
            //check if request is null
            if (request == null || request.Id <=0)
            {
                // Ids of zero or below are rejected before any database call. For example, Id 0
                // gives InvalidArgument, while Id 5 with no matching row gets past this check and
                // fails below with StoreTypeNotFound.
                throw new KSAException(KSAExceptionCode.General.InvalidArgument);
            }

            var storeTypeEntity = await _storeTypeRepository.Get(request.Id);
            
            //check if store type we want to update exist or not
            if (storeTypeEntity==null)
            {
                throw new KSAException(KSAExceptionCode.Store.StoreTypeNotFound);
            }
            storeTypeEntity.EnglishName = request.EnglishName;
            storeTypeEntity.ArabicName = request.ArabicName;
            storeTypeEntity.Status = request.Status;
            // A null userId keeps the previous editor while ModifiedDate still advances. For
            // example, if user 7 edited the record earlier and this call has no user, ModifiedBy
            // stays 7.
            storeTypeEntity.ModifiedBy = userId != null ? userId : storeTypeEntity.ModifiedBy;
            storeTypeEntity.ModifiedDate = DateTime.UtcNow;

            //update store type
            await _storeTypeRepository.Update(storeTypeEntity);

            // The DTO comes from the locally changed entity, not from a value returned by Update.
            return new StoreTypeDTO(storeTypeEntity);
        }

        public async Task Delete(int id)
        {
            //get store type from data base
            var storeType = await _storeTypeRepository.Find(id);

            //check if store type exist or not
            if (storeType == null)
            {
                throw new KSAException(KSAExceptionCode.Store.StoreTypeNotFound);
            }

            //delete store type
            await _storeTypeRepository.Delete(storeType);
        }

        #endregion
    }
}

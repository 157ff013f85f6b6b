/*
 * Contract for creating, reading, listing, totalling, updating and deleting store types.
 */
using TorroRex.Entities.API.Models.StoreTypeModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;
using System;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IStoreTypeService
    {
        /// <summary>
        /// The acting user's id is optional on both create and update.
        /// </summary>
        Task<StoreTypeDTO> Create(CreateStoreTypeRequest request, int? userId);
        Task<StoreTypeDTO> Get(int id);
        Task<BaseListResponse<StoreTypeDTO>> GetAll(StoreTypeParameters parameters);
        Task<StoreTypeTotals> GetTotals(StoreTypeParameters parameters);
        Task<StoreTypeDTO> Update(UpdateStoreTypeRequest request, int? userId);
        Task Delete(int id);
    }
}

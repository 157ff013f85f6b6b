/*
 * Contract for managing stores: creating, editing, importing from an uploaded file, listing and
 * totalling for grids, city and region lists, a mobile listing, single lookup and deletion.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.StoreModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.StoreModels.Mobile;
using TorroRex.Entities.API.WebParams.Mobile;

namespace TorroRex.Services.Services.Contracts
{
    public interface IStoreService
    {
        /// <summary>
        /// The id of the user making the change is passed in separately from the request.
        /// </summary>
        Task<StoreDetailView> AddStore(AddStoreRequest request, int addedBy);
        Task<StoreDetailView> EditStoreDetails(UpdateStoreRequest request, int modifiedBy);
        /// <summary>
        /// The sheet to read is named by the caller; the user id is optional.
        /// </summary>
        Task ImportStores(IFormFile file, string sheetName, int? userId);
        Task<BaseListResponse<StoreGridView>> GetStores(StoreGridParameters parameters);
        /// <summary>
        /// Two GetAll overloads: one with no filter returning external store models, one taking
        /// parameters and returning store entities.
        /// </summary>
        Task<BaseListResponse<ExternalStoreModel>> GetAll();
        Task<BaseListResponse<string>> GetCities();
        Task<BaseListResponse<string>> GetRegions();
        Task<StoreTotals> GetStoreTotals(StoreGridParameters parameters);
        Task<StoreDetailView> Get(int id);
        Task<BaseListResponse<Store>> GetAll(StoreParameters parameters);
        /// <summary>
        /// The mobile listing is produced in the caller's service language.
        /// </summary>
        Task<BaseListResponse<StoreMobileModel>> GetStoreMobileView(MobileStoreParameters parameters, ServiceLanguage language);
        Task Delete(int id);
    }
}

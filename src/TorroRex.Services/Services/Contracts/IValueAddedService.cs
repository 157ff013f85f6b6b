/*
 * A contract for listing, totalling, creating, updating and deleting value-added entries; create
 * and update take the id of the current user, and a single entry is fetched by its type rather
 * than by id.
 */
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.ValueAddedInfo;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IValueAddedService
    {
        Task<BaseListResponse<ValueAddedResponse>> GetAll(ValueAddedParameters parameters);
        Task Update(UpdateValueAddedRequest updateValueAdded, int currentUser);
        Task<ValueAddedResponse> Create(CreateValueAdded createValueAdded, int currentUser);
        Task<ValueAddedResponse> GetValueAdded(ValueAddedType ServiceType);
        /// <summary>
        /// The only synchronous member; it returns a plain array.
        /// </summary>
        ValueAddedType[] GetTypes();
        Task Delete(int Id);
        Task<Entities.API.Models.Base.TotalsBase> GetValueAddedTotals(ValueAddedParameters parameters);
    }
}

/*
 * Declares asynchronous access to client device records: listing by client or in full as DTOs,
 * fetching one entity by id, creating from a request, and deleting by token with a bool result.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.ClientDeviceDetailsModels;
using TorroRex.Entities.Database.Models;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IClientDeviceDetailsService
    {
        Task<BaseListResponse<ClientDeviceDetailsDto>> GetByClientId(int? clientId);
        Task<BaseListResponse<ClientDeviceDetailsDto>> GetAll();
        Task<ClientDeviceDetails> Get(int id);
        Task<ClientDeviceDetailsDto> Create(ClientDeviceDetailsRequest request);
        Task<bool> DeleteByToken(string token);
    }
}

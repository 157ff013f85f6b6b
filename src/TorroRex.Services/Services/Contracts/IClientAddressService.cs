/*
 * Declares asynchronous create, read, update and delete of client addresses, with every call
 * scoped by a nullable client id. Single reads take an address id, but GetShippingAddress returns
 * one address for the client from the client id alone.
 */
using TorroRex.Entities.API.Models.AddressModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IClientAddressService
    {
        Task<ClientAddressDTO> Create(int? clientId, CreateClientAddressRequest address);
        Task Update(int? clientId, UpdateClientAddressRequest request);
        Task<ClientAddressDTO> Get(int? clientId, int id);
        Task<ClientAddressDTO> GetShippingAddress(int? clientId);
        Task<IEnumerable<ClientAddressDTO>> GetAll(int? clientId);
        Task Delete(int? clientId, int id);
    }
}

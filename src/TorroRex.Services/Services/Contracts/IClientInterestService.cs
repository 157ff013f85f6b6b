/*
 * Declares reading and replacing a client's interests. The read takes a service language, and the
 * update takes and returns the same ClientInterestsMobile shape.
 */
using TorroRex.Entities.API.Models.ClientModels.Mobile;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IClientInterestService
    {
        Task<ClientInterestsMobile> GetClientInterests(int clientId, ServiceLanguage serviceLanguage);
        Task<ClientInterestsMobile> UpdateClientInterests(int clientId, ClientInterestsMobile clientInterests);
    }
}

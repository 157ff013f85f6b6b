/*
 * Cancels a client's number from a termination request, in a given language.
 */
using TorroRex.Entities.API.Models.LineTermination;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface ILineTerminationService
    {
        Task CancelNumber(int clientId, LineTerminationRequest Request,ServiceLanguage language);
    }
}

/*
 * Declares fetching a deep-linking URL for a page name and logging a deep-linking request against
 * a client id.
 */
using TorroRex.Entities.API.Models.DeepLinking;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IDeepLinkingService
    {
        Task<DeepLinkingUrlResponse> GetUrl(string page);
        Task DeepLinkingLog(DeepLinkingLogRequest request, int clientId);
    }
}

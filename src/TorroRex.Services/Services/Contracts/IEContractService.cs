/*
 * Declares e-contract operations, mostly keyed by order id: forming a contract for a client,
 * reading and approving it, generating its PDF and reading it as a FileStream, and emailing it. It
 * also declares downloading contract bytes by a string contract id.
 */
using TorroRex.Entities.API.Models.EContractModels;
using TorroRex.Entities.Enums;
using System.IO;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IEContractService
    {
        Task<EContractDTO> FormEContract(int clientId, ServiceLanguage language, FormEContractRequest request);
        Task<EContractDTO> GetContract(int orderId, ServiceLanguage language);
        Task Approve(int orderId);
        Task<FileStream> GetPdf(int orderId, int? addressId, ServiceLanguage language);
        Task GeneratePdf(int orderId, ServiceLanguage language);
        Task SendContractEmail(ServiceLanguage language, int orderId, int? clientAddressId, int clientId);
        Task<byte[]> DownloadContract(string contractId, ServiceLanguage language);
    }
}

/*
 * Downloads a PDF from a remote URI under a file name and returns a string.
 */
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IPDFAttachmentService
    {
        Task<string> DownloadPdfFile(string fileName, string remoteUri);
    }
}

/*
 * Suspends or resumes a client's line from a request, and reads the suspension status by msisdn.
 */
using TorroRex.Entities.API.Models.LineTempSuspension;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface ILineTempSuspensionService
    {
        Task TempSuspenAndResumeLine(int clientId,LineTempSuspensionRequest Request);
        Task<LineSuspensionStatusDto> GetStatus(string msisdn);
    }
}

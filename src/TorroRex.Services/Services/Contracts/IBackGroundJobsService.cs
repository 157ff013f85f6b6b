/*
 * Declares one background job that retries SIM activation.
 */
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IBackGroundJobsService
    {
        Task RetrySimActivation();
    }
}

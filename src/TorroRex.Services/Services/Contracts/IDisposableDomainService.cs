/*
 * Declares one asynchronous check that returns whether a given email is treated as disposable.
 */
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IDisposableDomainService
    {
        Task<bool> IsDisposableEmail(string email);
    }
}

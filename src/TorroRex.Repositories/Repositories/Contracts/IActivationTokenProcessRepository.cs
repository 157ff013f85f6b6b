/*
 * Adds two single-record ActivationTokenProcess lookups to the base repository: one by integer
 * order id, and one by a personal id and transaction id pair.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IActivationTokenProcessRepository : IBaseRepository<ActivationTokenProcess>
    {
        Task<ActivationTokenProcess> GetActivationInfoByOrderId(int orderId);
        Task<ActivationTokenProcess> GetActivationTokenInfo(string personalId, string transactionId);
    }
}

/*
 * Adds one lookup for InternationalTransfer records, keyed by a 64-bit long transaction id.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IInternatationalTransferRepository : IBaseRepository<InternationalTransfer>
    {
        Task<InternationalTransfer> GetByTransactionId(long transactionId);
    }
}

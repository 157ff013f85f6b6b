/*
 * Extends the base repository for AbsherTokenProcess with one lookup that takes a transaction id
 * string.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IAbsherTokenProcessRepository : IBaseRepository<AbsherTokenProcess>
    {
        Task<AbsherTokenProcess> GetTokenInfoByTransactionId(string transactionId);
    }
}

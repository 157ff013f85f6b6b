/*
 * Adds EContract lookups by integer order id or by string contract id, and an update that takes
 * the whole contract record.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IEContractRepository : IBaseRepository<EContract>
    {
        Task<EContract> GetByOrderId(int orderId);
        Task<EContract> GetByContractId(string contractId);
        Task UpdateEContractServerIP(EContract contract);
    }
}

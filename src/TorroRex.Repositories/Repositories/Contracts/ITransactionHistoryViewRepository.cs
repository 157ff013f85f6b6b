/*
 * Declares reads of the transaction history view, filtered by invoice history parameters and
 * limited to one client id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface ITransactionHistoryViewRepository : IBaseRepository<TransactionHistoryView>
    {
        Task<IEnumerable<TransactionHistoryView>> GetAll(InvoiceHistoryParameters parameters, int clientId);
    }
}

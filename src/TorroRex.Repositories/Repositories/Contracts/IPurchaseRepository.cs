/*
 * Declares purchase storage through IBaseRepository, plus a call that lists the purchases of one
 * order id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IPurchaseRepository : IBaseRepository<Purchase>
    {
        Task<IEnumerable<Purchase>> GetAll(int orderId);
    }
}

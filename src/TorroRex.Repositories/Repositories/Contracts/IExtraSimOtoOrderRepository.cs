/*
 * Declares ExtraSimOtoOrder queries by oto order id, order id or msisdn, plus a delete by oto
 * order id.
 */
using TorroRex.Entities.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IExtraSimOtoOrderRepository : IBaseRepository<ExtraSimOtoOrder>
    {
        /// <summary>
        /// Takes a whole number of days as the window for finding failed extra SIM orders.
        /// </summary>
        Task<IEnumerable<ExtraSimOtoOrder>> GetFailedExtraSims(int numberOfDays);
        Task DeleteExtraSimOrder(int otoOrderId);

        /// <summary>
        /// Returns a list, while FindByOrderId below returns a single order.
        /// </summary>
        Task<IEnumerable<ExtraSimOtoOrder>> FindByOtoOrderId(int otoOrderId);

        Task<ExtraSimOtoOrder> Get(string msisdn);

        Task<ExtraSimOtoOrder> FindByOrderId(int orderId);
    }
}

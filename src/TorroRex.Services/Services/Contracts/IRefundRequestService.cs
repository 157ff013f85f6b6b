/*
 * Declares an awaited contract for listing refund requests, totalling them and setting their
 * status.
 */
using TorroRex.Entities.API.Models.RefundRequestModels;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IRefundRequestService
    {
        Task<IEnumerable<RefundRequestResponse>> GetAll(RefundRequestParameters parameters, int? userId);
        Task<TotalsBase> GetTotals(RefundRequestParameters parameters);
        /// <summary>
        /// userId is nullable, so a status change can be requested without a user id.
        /// </summary>
        Task UpdateStatus(int id, bool isValid, int? userId);
    }
}

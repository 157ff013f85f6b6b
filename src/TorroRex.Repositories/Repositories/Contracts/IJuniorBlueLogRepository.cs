/*
 * Declares JuniorBlueLog queries by junior msisdn, parent msisdn, parent client id or order id,
 * several of them filtered by a BlueFlowStatus.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IJuniorBlueLogRepository : IBaseRepository<JuniorBlueLog>
    {
        Task<JuniorBlueLog> GetByJuniorMsisdn(string juniorMsisdn);
        Task<JuniorBlueLog> GetByParentMSDIDN(string parentMsisdn, BlueFlowStatus status);
        /// <summary>
        /// GetJuniorListNotStatus has two overloads that differ only in the parent key: this one
        /// takes an msisdn string, the next one a client id.
        /// </summary>
        Task<IEnumerable<JuniorBlueLog>> GetJuniorListNotStatus(string parentMsisdn, BlueFlowStatus status);
        Task<IEnumerable<JuniorBlueLog>> GetJuniorListNotStatus(int parentClientId, BlueFlowStatus status);

        /// <summary>
        /// Takes no parent key, unlike the other status filters here.
        /// </summary>
        Task<IEnumerable<JuniorBlueLog>> ExcludeStatus(BlueFlowStatus status);

        Task<IEnumerable<JuniorBlueLog>> GetByParentMsisdn(string parentMsisdn);

        Task<JuniorBlueLog> GetByOrderId(int orderId);
    }
}

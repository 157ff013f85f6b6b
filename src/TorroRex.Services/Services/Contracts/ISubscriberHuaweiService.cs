/*
 * Contract for reading and changing subscriber data; each call returns its own response message
 * type.
 */
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models.SubscriberServices;
using System;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface ISubscriberHuaweiService
    {
        Task<ChangeSubInfoRspMsg> ChangeSubscriberInformation(ChangeSubscriberInformation request);
        /// <summary>
        /// These lookups are keyed by a single service or phone number.
        /// </summary>
        Task<QueryEntityIdsRspMsg> QueryEntityIds(string serviceNumber);
        Task<QuerySubAllInfoRspMsg> QuerySubscriberAllInfo(QuerySubscriberAllInformationRequest request);
        Task<QuerySubInfoRspMsg> QuerySubInfo(string phoneNumber);
        Task<QueryMNPOrderRspMsg> QueryMNPOrder(string phoneNumber);
    }
}

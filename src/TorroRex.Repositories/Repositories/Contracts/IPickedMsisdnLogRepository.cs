/*
 * Adds an Add overload that also takes a Guid for the creator, and a lookup of a PickedMsisdnLog
 * by msisdn and client id.
 */
using System;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IPickedMsisdnLogRepository : IBaseRepository<PickedMsisdnLog>
    {
        Task<PickedMsisdnLog> Add(PickedMsisdnLog entity, Guid createdBy);
        Task<PickedMsisdnLog> GetPickedByMsisdnAndClientId(string msisdn, int clientId);
    }
}

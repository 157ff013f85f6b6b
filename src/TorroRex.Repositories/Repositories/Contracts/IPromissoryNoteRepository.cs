/*
 * Declares PromissoryNote lookups by client id, msisdn, oto order id and string reference id, some
 * narrowed by PromissoryNoteStatus, plus a status update keyed by reference id.
 */
using System.Collections.Generic;
using TorroRex.Repositories.Base.Contracts;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IPromissoryNoteRepository : IBaseRepository<PromissoryNote>
    {
        Task<PromissoryNote> GetByClientId(int clientId, PromissoryNoteStatus status);
        Task<PromissoryNote> GetPromissoryByMsisdnClientIdAndOrderId(string msisdn, int clientId, string otoOrderId);
        Task<PromissoryNote> GetPromissoryByMsisdnAndClientId(string msisdn, int clientId);

        Task<PromissoryNote> GetPromissoryByClientMsisdn(string msisdn);

        Task<PromissoryNote> Get(string referenceId);

        /// <summary>
        /// Unlike the other lookups here, this returns a list, and it takes both a client id and an
        /// msisdn.
        /// </summary>
        Task<IEnumerable<PromissoryNote>> GetPromissoryByClientIdOrMsisdn(int clientId, string msisdn);

        /// <summary>
        /// An overload of GetPromissoryByMsisdnAndClientId that adds a status argument.
        /// </summary>
        Task<PromissoryNote> GetPromissoryByMsisdnAndClientId(string msisdn, int clientId, PromissoryNoteStatus status);

        /// <summary>
        /// Keyed by the same string reference id as Get, so callers can change a note's status
        /// without loading it first.
        /// </summary>
        Task UpdateStatus(string referenceId, PromissoryNoteStatus status);
    }
}

using System.Collections.Generic;
using TorroRex.Repositories.Base.Contracts;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IPromissoryNoteRepository
    {
        Task<PromissoryNote> GetByClientId(int clientId, PromissoryNoteStatus status);
        Task<PromissoryNote> GetPromissoryByMsisdnClientIdAndOrderId(string msisdn, int clientId, string otoOrderId);
        Task<PromissoryNote> GetPromissoryByMsisdnAndClientId(string msisdn, int clientId);

        Task<PromissoryNote> GetPromissoryByClientMsisdn(string msisdn);
    }
}

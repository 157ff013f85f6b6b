/*
 * Creates a promissory note for a client, checks its status and cancels it. Status checks and
 * cancellation share the same request type.
 */
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.Models.PromissoryNoteModels;
using TorroRex.Entities.API.Models.SalesAppModels;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IPromissoryNoteService
    {
        Task<PromissoryNoteResponse> CreatePromissoryNote(PromissoryNoteDTO promissoryNoteRequest, int clientId);
        Task<PromissoryNoteStatusDTO> CheckPromissoryNoteStatus(PromissoryNoteStatusRequest promissoryNoteStatusRequest);
        Task<ResultStatusDTO> CancelPromissoryNote(PromissoryNoteStatusRequest cancelPromissoryNoteStatusRequest);
    }
}

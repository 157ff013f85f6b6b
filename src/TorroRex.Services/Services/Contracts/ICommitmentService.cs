/*
 * Declares commitment management: importing from an Excel upload, create and update from the same
 * BaseCommitmentRequest, filtered listing and totals, and fetch and delete by id. It also declares
 * lookups by msisdn and client id that return a CommitmentView.
 */
using Microsoft.AspNetCore.Http;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.CommitmentModels;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface ICommitmentService
    {
        Task ImportFromExcel(IFormFile file);
        Task<CommitmentDTO> Create(BaseCommitmentRequest commitement);
        Task Update(BaseCommitmentRequest commitement);
        Task<BaseListResponse<CommitmentGridView>> GetAll(CommitmentParameters parameters);
        Task<TotalsBase> GetCommitmentTotals(CommitmentParameters parameters);
        Task Delete(int id);
        Task<CommitmentGridView> Get(int id);
        /// <summary>
        /// Here otoOrderId is optional and defaults to null, whereas GetCommitmentPromissoryNote
        /// requires it.
        /// </summary>
        Task<CommitmentView> GetCommitmentByMsisdnAndClientId(string msisdn, int? clientId, ServiceLanguage language, string otoOrderId = null);
        Task<CommitmentView> GetCommitmentPromissoryNote(string msisdn, int? clientId, string otoOrderId, ServiceLanguage language);
    }
}

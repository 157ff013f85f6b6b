/*
 * Creates, cancels and checks promissory notes for a client through an external sales app, and
 * keeps each note's status in a local repository. CreatePromissoryNote checks the client and plan
 * and refuses a number that another client's active note holds. It then cancels this client's
 * newest pending note, posts the new note with a generated order id, and stores it as Pending when
 * a note id comes back. Cancel and status checks both call the remote service, then pass the
 * returned status text to UpdateStatus, which parses it and writes it to the stored note with the
 * same reference id.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.Models.PromissoryNoteModels;
using TorroRex.Entities.API.Models.SalesAppModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    public class PromissoryNoteService : BaseSalesAppService, IPromissoryNoteService
    {
        private readonly IClientRepository _clientRepository;
        private readonly ICommitmentRepository _commitmentRepository;
        protected readonly IRandomGeneratorService _rng;
        private readonly IPromissoryNoteRepository _promissoryNoteRepository;
        private readonly IPickedNumberValidatorService _pickedNumberValidatorService;
        /// <summary>
        /// Status text the remote cancel call returns on failure; it is compared with ==, so case
        /// and spacing must match exactly.
        /// </summary>
        private const string FAILED_TO_CANCEL = "Failed to Cancel Note";
        
        public PromissoryNoteService(IServiceProvider serviceProvider,
            IHttpContextAccessor httpContextAccessor) : base(serviceProvider, httpContextAccessor)
        {
            _clientRepository = serviceProvider.GetClientRepository();
            _commitmentRepository = serviceProvider.GetCommitmentRepository();
            _rng = serviceProvider.GetRequiredService<IRandomGeneratorService>();
            _promissoryNoteRepository = serviceProvider.GetPromissoryNoteRepository();
            _pickedNumberValidatorService = serviceProvider.GetPickedNumberValidatorService();
        }

        public async Task<PromissoryNoteResponse> CreatePromissoryNote(PromissoryNoteDTO promissoryNoteDto, int clientId)
        {
            var client = await _clientRepository.Find(clientId);
            if (client == null)
                throw new KSAException(KSAExceptionCode.Client.Client20029);
                
            var commitment = await _commitmentRepository.GetClientPlan(promissoryNoteDto.PlanId, promissoryNoteDto.NumberTier);
            if (commitment == null)
                throw new KSAException(KSAExceptionCode.Commitment.Commitment560001);
            
            // Only Sales orders go through the picked-number check; the number is passed without
            // its country code, the same form used for lookup and storage below.
            if (promissoryNoteDto.OrderType == OrderType.Sales)
                await _pickedNumberValidatorService.Validate(promissoryNoteDto.MSISDN.RemoveCountryCode(), clientId, client.Guid, promissoryNoteDto.NumberTier);
            
            var activeNotes = await _promissoryNoteRepository.GetPromissoryByClientIdOrMsisdn(clientId, promissoryNoteDto.MSISDN.RemoveCountryCode());
            
            // Only another client's Active note on the same number blocks creation; this client's
            // own active notes do not.
            if (activeNotes.Where(p => p.ClientId != clientId && p.Status == PromissoryNoteStatus.Active).Any())
            {
                throw new KSAException(KSAExceptionCode.PromissoryNote.PromissoryNote1000);
            }

            // Only the most recent pending note by AddedDate is cancelled, and its result is
            // ignored: CancelPromissoryNote returns Failed instead of throwing, so creation goes
            // on even if that cancel fails.
            var pendingNote = activeNotes.Where(p => p.Status == PromissoryNoteStatus.Pending).OrderByDescending(p => p.AddedDate).FirstOrDefault();

            if (pendingNote != null)
            {
                await CancelPromissoryNote(new PromissoryNoteStatusRequest()
                {
                    ReferenceId = pendingNote.ReferenceId
                });
            }
            
            string randomOrderId = await _rng.RandomId();
            var request =
                new PromissoryNoteRequest(promissoryNoteDto, client, commitment, randomOrderId, General.IsPreproduction());
            
            var response = await this.SendPostRequest<PromissoryNoteRequest, PromissoryNoteResponse>(
                SalesApp.CreatePromissoryNote, SalesApp.Token, request);

            // The generated order id is set on the response, so the caller gets it even when no
            // note is stored.
            response.OtoOrderId = randomOrderId;

            // A note is stored only when the remote side returns a non-empty note_id; otherwise
            // nothing is saved and the response is returned as is.
            if (!String.IsNullOrEmpty(response.note_id))
            {
                await _promissoryNoteRepository.Add(new PromissoryNote()
                {
                    ClientId = clientId,
                    OtoOrderId = randomOrderId,
                    CommitmentId = commitment.Id,
                    Status = PromissoryNoteStatus.Pending,
                    MSISDN = promissoryNoteDto.MSISDN.RemoveCountryCode(),
                    ReferenceId = response.note_id
                });

            }
            
            return response;
        }

        public async Task<ResultStatusDTO> CancelPromissoryNote(PromissoryNoteStatusRequest request)
        {
            // Any exception, including a missing local note or unparsable status thrown by
            // UpdateStatus, becomes a Failed result instead of reaching the caller.
            try
            {
                request.IsTest = General.IsPreproduction() ? 1 : 0;
                
                var checkResponse =
                    await this.CheckPromissoryNote<PromissoryNoteStatusRequest, CheckStatusResponse>(
                        SalesApp.CancelPromissoryNote, SalesApp.Token, request);

                // This failure text is handled before UpdateStatus, so the stored note keeps its
                // status and the caller gets Failed.
                if (checkResponse.status == FAILED_TO_CANCEL)
                    return new ResultStatusDTO(SalesAppResult.Failed);

                await UpdateStatus(request, checkResponse.status);
                
                return new ResultStatusDTO(SalesAppResult.Complete);
            }
            catch
            {
                return new ResultStatusDTO(SalesAppResult.Failed);
            }
        }

        /// <summary>
        /// Unlike cancellation, this path lets every exception from the remote call or UpdateStatus
        /// reach the caller.
        /// </summary>
        public async Task<PromissoryNoteStatusDTO> CheckPromissoryNoteStatus(PromissoryNoteStatusRequest request)
        {
            request.IsTest = General.IsPreproduction() ? 1 : 0;
            var checkResponse = await this.CheckPromissoryNote<PromissoryNoteStatusRequest, CheckStatusResponse>(
                SalesApp.PromissoryNoteStatus, SalesApp.Token, request);

            var status = await UpdateStatus(request, checkResponse.status);
            
            return new PromissoryNoteStatusDTO(status);
        }

        /// <summary>
        /// Throws if no note has the reference id. Enum.TryParse is case-sensitive here, so
        /// "Active" maps to PromissoryNoteStatus.Active but "active" throws; the status is written
        /// only after a successful parse.
        /// </summary>
        private async Task<PromissoryNoteStatus> UpdateStatus(PromissoryNoteStatusRequest request, string response)
        {
            var promissoryNote = await _promissoryNoteRepository.Get(request.ReferenceId);

            if (promissoryNote == null)
                throw new KSAException(KSAExceptionCode.PromissoryNote.PromissoryNote600);

            if (!Enum.TryParse(response, out PromissoryNoteStatus status))
                throw new KSAException(KSAExceptionCode.PromissoryNote.PromissoryNote800);
            
            await _promissoryNoteRepository.UpdateStatus(request.ReferenceId, status);
            
            return status;
        }
    }
}

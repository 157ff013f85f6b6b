/*
 * Looks up eSIM details for phone numbers by posting the number, stripped of its country code, to
 * the sales-app SIM info endpoint. GetEsimInformation first confirms the requested number is one
 * of the eSIM lines on the client's registered number, which costs a second remote call. Only then
 * does it fetch and wrap that number's SIM information. MapResponse reduces a response to eSIM
 * entries, keeping the main SIM and any extra SIMs whose IsESIM flag is 1.
 */
using Microsoft.AspNetCore.Http;
using TorroRex.Services.Services.Contracts;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.EsimInformation;
using TorroRex.Services.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Common;
using TorroRex.Common.Extensions;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.Database.Models;
namespace TorroRex.Services.Services
{
    public class EsimInformationService : BaseSalesAppService, IEsimInformationService

    {
        private readonly IClientMsisdnRepository _clientMsisdnRepository;

        public EsimInformationService(IServiceProvider serviceProvider, IHttpContextAccessor httpContextAccessor) :
           base(serviceProvider, httpContextAccessor)
        {
            _clientMsisdnRepository = serviceProvider.GetClientMsisdnRepository();
        }

        public async Task<List<SimDTO>> GetAllEsimNumbers(string msisdn, int? clientId)
        {
            // A blank number returns an empty list without calling the remote service.
            if (string.IsNullOrWhiteSpace(msisdn))
            {

                return new List<SimDTO>();
            }
            // In pre-production the request carries Env "preprod"; otherwise Env is left null.
            EsimRequestModel esimRequestDTO = new EsimRequestModel
            {
                MSISDN = msisdn.RemoveCountryCode(),
                Env = General.IsPreproduction() ? "preprod" : null
            };
            //Send message to OTO to get all remote SIMs with ESIM type
            SimInfoResponse sims = await SendPostRequest<EsimRequestModel, SimInfoResponse>(SalesApp.SimInfoUrl, SalesApp.Token, esimRequestDTO);
            // clientId must have a value here, because .Value throws InvalidOperationException
            // when it is null. The stripped number, not the raw input, is passed on for the main
            // SIM.
            return MapResponse(sims, esimRequestDTO.MSISDN, clientId.Value);
        }
        /// <summary>
        /// Unlike GetAllEsimNumbers, this method has no blank-number check and returns the raw
        /// response, including non-eSIM data.
        /// </summary>
        public async Task<SimInfoResponse> GetSimInformation(string msisdn)
        {
            EsimRequestModel esimRequestDTO = new EsimRequestModel
            {
                MSISDN = msisdn.RemoveCountryCode(),
                Env = General.IsPreproduction() ? "preprod" : null
            };
            //Send message to OTO to get all remote SIMs with ESIM type
            return await SendPostRequest<EsimRequestModel, SimInfoResponse>(SalesApp.SimInfoUrl, SalesApp.Token, esimRequestDTO);
        }
        public async Task<EsimInformationResponse> GetEsimInformation(string msisdn, int clientId)
        {
            // The number is normalised first so the ownership check compares numbers in the same
            // country-code-free form.
            msisdn = msisdn.RemoveCountryCode();
            await ValidateNumberBelongsToClient(clientId, msisdn);
            var sim = await GetSimInformation(msisdn);
            var response = new EsimInformationResponse(sim, msisdn);
            return response;
        }
        private async Task ValidateNumberBelongsToClient(int clientId, string requestedNumber)
        {
            // A missing client record and a non-matching number raise the same code, so callers
            // cannot tell the two cases apart.
            var client = await _clientMsisdnRepository.Get(clientId);
            if (client == null)
            {
                throw new KSAException(KSAExceptionCode.EsimInfo_MsisdnNotRegisteredForClient);
            }
            var allowedSIMS = await GetAllEsimNumbers(client.PhoneNumber.RemoveCountryCode(), clientId);
            // Both sides are stripped of their country code before comparing, and the requested
            // number must match one of the client's eSIM lines.
            if (!allowedSIMS.Any(x => x.MSISDN.RemoveCountryCode() == requestedNumber))
            {
                throw new KSAException(KSAExceptionCode.EsimInfo_MsisdnNotRegisteredForClient);
            }
        }
        private List<SimDTO> MapResponse(SimInfoResponse salesResponse, string msisdn, int clientId)
        {
            List<SimDTO> sims = new List<SimDTO>();
            // The null-conditional comparison is false for a null response, so a null response
            // yields an empty list. For example, a main SIM with IsESIM 0 and extras flagged 1 and
            // 0 give a list holding only the first extra, added with the flag false.
            if (salesResponse?.IsESIM == 1)
            {
                sims.Add(new SimDTO(salesResponse, clientId, msisdn, true));
            }
            var extraSims = salesResponse?.extraSIMs?.Where(x => x.IsESIM == 1).ToList() ?? new List<ExtraSIMInfo>();
            if (extraSims.Any())
            {
                foreach (var sim in extraSims)
                {
                    sims.Add(new SimDTO(sim, clientId, false));
                }
            }
            return sims;
        }
    }
}

/*
 * eSIM lookups keyed by msisdn: SIM info, eSIM information for a required client id, and a list of
 * SimDTO numbers where the client id is optional.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IEsimInformationService
    {
        Task<TorroRex.Entities.API.Models.EsimInformation.SimInfoResponse> GetSimInformation(string msisdn);
        Task<TorroRex.Entities.API.Models.EsimInformation.EsimInformationResponse> GetEsimInformation(string msisdn, int clientId);
        Task<List<TorroRex.Entities.API.Models.OTOModels.DTO.SimDTO>> GetAllEsimNumbers(string msisdn, int? clientId);

    }
}

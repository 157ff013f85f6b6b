/*
 * A contract for individual-number operations (new number, number transfer, new SIM, SIM
 * replacement, cancelling a number, terminating a line), each taking a request model, plus one
 * lookup of a number's type. Most calls take an already loaded nationality and client; SIM
 * replacement takes only a client id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.SematiModels.IndividualService;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.Semati.IndividualService;
using TorroRex.Entities.Enums;

namespace TorroRex.Services.Services.Contracts.Semati
{
    public interface IIndividualService
    {
        Task<IndividualServiceResponse> CheckIfAbleToGetNewNumber(QueryNewMobileNumberModel request, Nationality nationality, Client client, OtoOrder order, ServiceLanguage language);
        Task<IndividualServiceResponse> CheckIfAbleToTransferNumber(QueryNewMobileNumberModel request, Nationality nationality, Client client, OtoOrder order, ServiceLanguage language);
        Task RequestNewSIM(RequestNewSimModel request, Nationality nationality, Client client, OtoOrder order, ServiceLanguage language, IEnumerable<ExtraSimOtoOrder> extraSimOrders = null);
        Task SIMReplacement(BaseIndividualServiceRequestModel request, OtoOrder order, int? clientId, ServiceLanguage language);
        Task CancelMobileNumber(BaseIndividualServiceRequestModel request, Nationality nationality, Client client);
        Task TerminateLine(BaseIndividualServiceRequestModel request, OtoOrder order, Nationality nationality, Client client);
        /// <summary>
        /// Synchronous, unlike every other member.
        /// </summary>
        IndividualServiceMsisdnType GetMsisdnType(string msisdn);
    }
}

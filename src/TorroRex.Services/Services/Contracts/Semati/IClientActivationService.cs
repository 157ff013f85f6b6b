/*
 * A contract for client activation: starting the process, checking its status by transaction id,
 * handling the callback that carries an IAM token, and reporting activation status; the start and
 * status calls also take the client's IP address.
 */
using TorroRex.Common.Configuration;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.OnboardingModels;
using TorroRex.Entities.API.Models.Portability;
using TorroRex.Entities.API.Models.SematiModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts.Semati
{
    public interface IClientActivationService
    {
        Task<InitiateActivationResponse> InitiateActivationProcess(InitiateActivationRequestModel request, int? clientId, string clientIPAddress);
        Task validateCheckStatus(string transactionId, string clientIPAddress);
        /// <summary>
        /// The only synchronous member; it returns a count and takes no arguments.
        /// </summary>
        int getValidateCheckStatusCount();
        Task HandleIamToken(CallbackRespose callbackRespose);
        Task<ActivationStatusResponse> CheckActivationStatus(ActivationStatusRequest statusRequest , string clientIPAddress);
    }
}

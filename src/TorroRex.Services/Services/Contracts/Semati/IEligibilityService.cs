/*
 * A contract with one asynchronous eligibility check for a person, where the client id is optional
 * and defaults to null.
 */
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.SematiModels.CheckEligibilityService;
using TorroRex.Entities.Enums;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts.Semati
{
    public interface IEligibilityService
    {
        Task<PersonEligibilityResponseDTO> CheckEligibility(CheckEligibilityServiceRequestModel request, int? clientId = null);
    }
}

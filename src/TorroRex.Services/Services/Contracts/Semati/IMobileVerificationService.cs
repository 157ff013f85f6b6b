/*
 * Declares mobile-number verification in two forms, one taking a phone number and national id and
 * the other a nullable client id. Both asynchronously return a MobileVerificationDTO.
 */
using TorroRex.Common.Exceptions;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.Semati.MobileVerification;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts.Semati
{
    public interface IMobileVerificationService
    {
        Task<MobileVerificationDTO> MobileValidity(string phoneNumber, string nationalId);
        Task<MobileVerificationDTO> MobileValidity(int? clientId);
    }
}

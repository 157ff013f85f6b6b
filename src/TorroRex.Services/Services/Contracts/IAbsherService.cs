/*
 * Declares asynchronous Absher operations: issuing an access token, creating or initiating a
 * verification request for a client id, reading verification info or activation status, and
 * updating a mobile number.
 */
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Absher;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Services.Services.Contracts
{
    public interface IAbsherService
    {
        Task<CreateAbsherTokenResponse> GenerateAccessToken(CreateAbsherTokenRequest request);

        Task<CreateAbsherVerificationResponse> CreateVerficationRequest(CreateAbsherVerificationRequest request, int clientId);

        /// <summary>
        /// Unlike CheckActivationStatus, this read needs an AbsherTokenProcess record rather than a
        /// language.
        /// </summary>
        Task<CreateAbshserInfoResponse> GetVerficationInfo(CreateAbshserInfoRequest request, AbsherTokenProcess absherTokenProcess);

        Task<CreateUpdateMobileResponse> UpdateMobileNumber(CreateUpdateMobileRequest request);

        Task<CreateAbsherVerificationResponse> InitiateActivationRequest(InitiateAbsherVerificationRequest request, int clientId);

        Task<CreateAbshserInfoResponse> CheckActivationStatus(
            CreateAbshserInfoRequest request,
            ServiceLanguage language);
    }
}

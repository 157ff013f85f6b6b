/*
 * Obtains a login token from the Semati service. The caller's request is mapped together with the
 * configured Semati settings and a generated operator TCN, posted to api/login, and the token is
 * read from the response. Validate overrides the base hook for an unsuccessful response and always
 * throws, picking the exception from the response code and the maintenance-mode setting.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TorroRex.Common.Configuration;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.SematiModels.LoginService;
using TorroRex.Entities.Database.Models.Semati.LoginService;
using TorroRex.Entities.Extensions.Semati;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts.Semati;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Semati
{
    public class LoginService : BaseSematiService, ILoginService
    {
        /// <summary>
        /// A Semati response code treated as a no-hit; Validate maps it to its own exception ahead
        /// of every other code.
        /// </summary>
        private const int NO_HIT = 602;

        public LoginService(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        public async Task<string> GenerateLoginToken(LoginServiceRequestModel request)
        {
            // A null request is rejected before any TCN is generated or any HTTP call is made.
            if (request == null)
                throw new KSAException(KSAExceptionCode.General.Semati_LoginRequestIsNull);

            // GenerateOperatorTCN is awaited before Map runs, so each login call requests its own
            // TCN.
            var sematiResponse = await SendAsync<LoginServiceRequest, LoginServiceResponse>(HttpMethod.Post, "api/login", request.Map(_appSettings.Semati, await GenerateOperatorTCN()));

            return sematiResponse.Token;
        }

        public override void Validate(int responseCode, string message)
        {
            _logger.LogError("Unsuccessfull Semati Login service response. Code : {Code} Message: {message}", responseCode, message);

            if (responseCode == NO_HIT)
            {
                throw new KSAException(KSAExceptionCode.Semati.NoHit_HatikvaError_360007);
            }
            // Any other code maps to 360004 normally, or to 360031 when maintenance mode for
            // activation is enabled.
            if (!_appSettings.General.EnableMaintenaceModeForActivation)
                throw new KSAException(KSAExceptionCode.Semati.APIErrorResponse_360004);
            else
                throw new KSAException(KSAExceptionCode.Semati.UnableToFinishTheActivitity_360031);
        }
    }
}

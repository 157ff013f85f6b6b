/*
 * Calls the OTO HTTP service with a stored bearer token and renews that token once when a call
 * comes back unauthorized. SendRequest reads the HAWADD token from the token repository, sends a
 * GET or a JSON POST, and on HTTP 401 calls GetAccessToken, which posts the configured refresh
 * token, stores the new access token and returns it for a single retry. Replies other than for the
 * healthCheck path are written to the outgoing log store before the reply's Success flag is
 * tested, and failures surface as KSAException codes Order320001 or Order320002.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.OTOModels.RequestModels;
using TorroRex.Entities.API.Models.OTOModels.ResponseModels;
using TorroRex.Entities.Database;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Services.Contracts;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace TorroRex.Services.Base
{
    public class BaseOTOService : BaseService
    {
        private readonly IThirdPartyAccessTokenRepository _accessTokenRepository;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ILogger<BaseOTOService> _logger;
        protected readonly IRandomGeneratorService _rng;
        protected readonly IoutgoingLogEntryService _outgoingLogEntryService;

        public BaseOTOService(IServiceProvider serviceProvider, IMemoryCache memoryCache, IHttpContextAccessor httpContextAccessor)
               : base(serviceProvider, memoryCache, httpContextAccessor)
        {
            _httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
            _accessTokenRepository = serviceProvider.GetAccessTokenRepository();
            _rng = serviceProvider.GetRequiredService<IRandomGeneratorService>();
            _logger = serviceProvider.GetRequiredService<ILogger<BaseOTOService>>();
            _outgoingLogEntryService = serviceProvider.GetOutgoingLogEntryService();
        }

        /// <summary>
        /// The path is relative to the base address of the named OTO client; requestBody is sent
        /// only for POST and is otherwise used only in log entries.
        /// </summary>
        protected async Task<P> SendRequest<T, P>(RequestMethod method, string path = "", BaseOTORequest requestBody = null)
            where T : BaseOTORequest
            where P : BaseOTOResponse
        {
            try
            {
                using (var client = _httpClientFactory.CreateClient("OTO"))
                {
                    // With no stored token the null-conditional yields a header without a value,
                    // and a resulting 401 goes through the refresh branch below.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (await _accessTokenRepository.GetByCategory(TokenCategory.HAWADD))?.Value);

                    HttpResponseMessage response;
                    if (method == RequestMethod.Post)
                    {
                        // The cast to object makes the JSON serializer write the runtime type, so
                        // properties of the derived request class are included rather than only
                        // those declared on BaseOTORequest.
                        response = await client.PostAsJsonAsync(path, (object)requestBody);
                    }
                    else
                    {
                        response = await client.GetAsync(path);
                    }

                    // There is one retry only: the same client gets its Authorization header
                    // replaced, and a second 401 is not refreshed again but falls into the failure
                    // branch below.
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {

                        var accesstoken = await GetAccessToken();
                        _logger.LogInformation("OTO log: not Authorized");

                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accesstoken);

                        _logger.LogInformation("OTO log: not Authorized request: " + JsonConvert.SerializeObject(requestBody));

                        if (method == RequestMethod.Post)
                        {
                            response = await client.PostAsJsonAsync(path, (object)requestBody);
                        }
                        else
                        {
                            response = await client.GetAsync(path);
                        }

                        _logger.LogInformation("OTO log: not Authorized response: " + response.StatusCode);
                    }

                    // Any non-success status, a repeated 401 included, is stored as a failed
                    // outgoing log entry with the reason phrase and then thrown as Order320001
                    // carrying that phrase.
                    if (!response.IsSuccessStatusCode)  // Bad
                    {
                        _logger.LogInformation("OTO log: not Authorized response: " + response.StatusCode);

                        _logger.LogInformation("OTO log: not Authorized unsuccssful response");

                        await _outgoingLogEntryService.Add(new Entities.Database.OutgoingLogEntry()
                        {
                            RequestUrl = path,
                            Request = JsonConvert.SerializeObject(requestBody),
                            ThirdParty = "OTO",
                            Response = response.ReasonPhrase,
                            EndPoint = _httpContextAccessor?.HttpContext?.Request.Path.Value,
                            IsFail = true,
                        });

                        throw new KSAException(KSAExceptionCode.Order320001, response.ReasonPhrase);
                    }

                    _logger.LogInformation("OTO log: before send request: " + JsonConvert.SerializeObject(requestBody));

                    // Good
                    var responseString = await response.Content.ReadAsStringAsync();

                    _logger.LogInformation("OTO response: {resp}", responseString);

                    // For the healthCheck path this object is returned right after
                    // deserialization, which also skips the Success test below.
                    var responseObject = JsonConvert.DeserializeObject<P>(responseString); // deserialize the content

                    // Don't log for healthCheck
                    if (path == "healthCheck") return responseObject;

                    // The entry is written before Success is tested, so a reply with Success false
                    // is stored with IsFail false and then thrown as Order320001.
                    await _outgoingLogEntryService.Add(new Entities.Database.OutgoingLogEntry()
                    {
                        RequestUrl = path,
                        Request = JsonConvert.SerializeObject(requestBody),
                        ThirdParty = "OTO",
                        Response = responseString,
                        EndPoint = _httpContextAccessor?.HttpContext?.Request.Path.Value,
                        IsFail = false,
                    });


                    if (!responseObject.Success) throw new KSAException(KSAExceptionCode.Order320001);

                    return responseObject;
                }
            }
            catch (Exception ex) when (ex.GetType() != typeof(KSAException))
            {
                _logger.LogError(ex, "Unexpected error in OTO service:");
                throw;
            }
        }

        /// <summary>
        /// Every exception inside, including the KSAException thrown here for a failed status or a
        /// false Success flag, is rewrapped as Order320002 with the original message, so a refresh
        /// failure reaches SendRequest's caller under that code.
        /// </summary>
        private async Task<string> GetAccessToken()
        {
            try
            {
                using (var client = _httpClientFactory.CreateClient("OTO"))
                {
                    using var response = await client.PostAsJsonAsync("refreshToken", new OTOTokenRequest(SyneRenMobile.OTO.RefreshToken));

                    if (!response.IsSuccessStatusCode)
                    {
                        throw new KSAException(KSAExceptionCode.Order320001, response.ReasonPhrase);
                    }

                    // Good
                    var responseString = await response.Content.ReadAsStringAsync();

                    var accessToken = JsonConvert.DeserializeObject<OTOTokenResponse>(responseString); // deserialize the content

                    // The token is stored for HAWADD before Success is tested, so the value from
                    // this reply replaces the stored one even when Success is false.
                    await _accessTokenRepository.AddOrUpdate(accessToken.AccessToken, TokenCategory.HAWADD);

                    if (!accessToken.Success) throw new KSAException(KSAExceptionCode.Order320001);

                    return accessToken.AccessToken;
                }
            }
            catch (Exception ex)
            {
                throw new KSAException(KSAExceptionCode.Order320002, ex.Message);
            }
        }
    }
}

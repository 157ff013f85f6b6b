/*
 * Base for services that call an external trouble-ticket HTTP API through a named HttpClient,
 * choosing authentication by whether the request URI contains "threeThirty". SendAsync checks its
 * inputs and picks a credential: the configured TCC token sent as Basic, or a bearer token that
 * GetAccessToken keeps in the memory cache and refreshes through a Polly retry policy. It then
 * sends the JSON body and stores each non-500 response through the outgoing log service. Error
 * statuses are turned into KSAException codes by ValidateResponseCode before the body is
 * deserialized into R. Other exceptions are logged and rethrown, and an unknown-host failure is
 * translated.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Extensions.Http;
using TorroRex.Common.Configuration;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.EtisalModels;
using TorroRex.Entities.Database;
using TorroRex.Entities.Enums;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace TorroRex.Services.Base
{
    /// <summary>
    /// Derived services reuse SendAsync; the two constructors differ only in whether a memory cache
    /// is handed to the base service.
    /// </summary>
    public abstract class BaseEtisalService : BaseService
    {
        /// <summary>
        /// Named client used for API calls; the same value is written as ThirdParty in every
        /// outgoing log entry.
        /// </summary>
        protected const string CLIENT_NAME = "Etisal";
        /// <summary>
        /// Named client used only for the token request, so its BaseAddress can differ from the API
        /// client's.
        /// </summary>
        protected const string OldCLIENT_NAME = "EtisalOld";
        protected const string ALL_TT_PATHS = "AllTTPaths";
        /// <summary>
        /// Relative path appended to the old client's BaseAddress to form the token endpoint.
        /// </summary>
        private const string TOKEN = "Token";

        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ILogger<BaseEtisalService> _logger;
        protected readonly IoutgoingLogEntryService _outgoingLogEntryService;
        /// <summary>
        /// These three properties are aliases over the base service's cache and configuration;
        /// appSettings and _general return the same object.
        /// </summary>
        protected IMemoryCache memoryCache => _cache;
        protected ConfigurationSettings appSettings => _config;
        protected ConfigurationSettings _general => _config;

        protected BaseEtisalService(IServiceProvider serviceProvider, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, httpContextAccessor)
        {
            _httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
            _logger = serviceProvider.GetRequiredService<ILogger<BaseEtisalService>>();
            _outgoingLogEntryService = serviceProvider.GetOutgoingLogEntryService();
        }

        protected BaseEtisalService(IServiceProvider serviceProvider, IMemoryCache memoryCache, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, memoryCache, httpContextAccessor)
        {
            _httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
            _logger = serviceProvider.GetRequiredService<ILogger<BaseEtisalService>>();
            _outgoingLogEntryService = serviceProvider.GetOutgoingLogEntryService();
        }

        /// <summary>
        /// Returns the response deserialized as R, or null only for the GetAllTTByNumber wrong-ID
        /// case; body must not be null but may be empty.
        /// </summary>
        public async Task<R> SendAsync<T, R>(HttpMethod httpMethod, string uri, string body) where T : class
                                                                             where R : class
        {
            if (string.IsNullOrEmpty(uri))
            {
                throw new KSAException(KSAExceptionCode.Semati.UriMissed);
            }
            if (body == null)
            {
                throw new KSAException(KSAExceptionCode.Semati.BodyMissed);
            }
            try
            {
                // URIs containing "threeThirty" use the static TCC token, and all others use the
                // cached bearer token.
                string accessToken = "";
                if (uri.Contains("threeThirty"))
                {
                    accessToken = GetToken();
                }
                else
                {
                    accessToken = GetAccessToken().Result;
                }

                var client = _httpClientFactory.CreateClient(CLIENT_NAME);
                // "threeThirty" URIs must be absolute because they are not combined with
                // BaseAddress; any other URI is resolved relative to the named client's
                // BaseAddress.
                var requestUri = uri.Contains("threeThirty") ? new Uri(uri) : new Uri(client.BaseAddress, uri);

                HttpRequestMessage httpRequestMessage = new HttpRequestMessage(httpMethod, requestUri)
                {
                    Content = new StringContent(body, Encoding.UTF8, "application/json")
                };
                // Replaces the "application/json; charset=utf-8" type that StringContent sets with
                // a bare "application/json".
                httpRequestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                if (uri.Contains("threeThirty"))
                {
                    httpRequestMessage.Headers.Authorization = new AuthenticationHeaderValue("Basic", accessToken);
                }
                else
                {
                    httpRequestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                }
                // The body is already a string, so serializing it logs a quoted, escaped JSON
                // string literal.
                _logger.LogTrace("TCC service request body: {body}", JsonSerializer.Serialize(body));

                var httpResponseMessage = await client.SendAsync(httpRequestMessage);
                // A 500 throws before the body is read, so no outgoing log entry is written for
                // it.
                if (httpResponseMessage.StatusCode == HttpStatusCode.InternalServerError)
                {
                    throw new KSAException(KSAExceptionCode.Etisal.InternalServerError);
                }
                var response = await httpResponseMessage.Content.ReadAsStringAsync();
                if (uri.Contains("threeThirty"))
                {
                    _logger.LogTrace("TCC  response received: {response}", response);

                }
                else
                {
                    _logger.LogTrace("Etisal  response received: {response}", response);
                }
                // IsFail is true for every status other than 200, including 201 or 204; EndPoint
                // is null when there is no current HTTP request.
                await _outgoingLogEntryService.Add(new OutgoingLogEntry()
                {
                    RequestUrl = uri,
                    Request = body,
                    ThirdParty = CLIENT_NAME,
                    Response = response,
                    IsFail = httpResponseMessage.StatusCode != HttpStatusCode.OK
                    , EndPoint = _httpContextAccessor?.HttpContext?.Request?.Path.Value
                });
                _logger.LogInformation("TCC  response received successfully.");
                // The match needs the exact URI and the exact response text, so a query string or
                // different wording falls through to ValidateResponseCode and throws instead.
                if (uri == "GetAllTTByNumber" && httpResponseMessage.StatusCode == HttpStatusCode.BadRequest && response == "{\"Message\":\"Wrong TT ID or Mobile Number!\"}")
                {
                    return default;
                }
                else
                {
                    // Reads the content a second time, relying on the earlier ReadAsStringAsync
                    // having buffered it.
                    await ValidateResponseCode(httpResponseMessage);
                    return await httpResponseMessage.Content.ReadAsAsync<R>();
                }
            }
            catch (Exception exception) when (exception.GetType() != typeof(KSAException))
            {
                _logger.LogError(exception, "Unexpected error in  TCC service: ");
                // Name-resolution failures surface as an inner exception with this message; they
                // become HostKnown, and anything else is rethrown as is.
                if (exception.InnerException?.Message?.Equals("No such host is known.", StringComparison.OrdinalIgnoreCase) == true)
                {
                    throw new KSAException(KSAExceptionCode.Semati.HostKnown);
                }
                throw;
            }
        }

        /// <summary>
        /// The token is cached under a fixed key without a cache expiration; freshness is decided
        /// only by comparing ExpiresDateTime with the current UTC time.
        /// </summary>
        private async Task<string> GetAccessToken()
        {
            var key = "EtisalToken";
            var accessToken = memoryCache.Get<EtisalTokenResponse>(key);
            if (accessToken == null || accessToken.ExpiresDateTime <= DateTime.UtcNow)
            {
                var tokenParameters = new Dictionary<string, string>
                {
                    { "grant_type", appSettings.EtisalTroubleTickets.GrantType },
                    { "username", appSettings.EtisalTroubleTickets.UserName },
                    { "password", appSettings.EtisalTroubleTickets.Password }
                };

                // The form content is built once and the same instance is reused on every retry
                // attempt.
                var tokenContent = new FormUrlEncodedContent(tokenParameters);
                try
                {
                    var data = await GetRetryPolicy().ExecuteAsync(async () =>
                    {
                        var client = _httpClientFactory.CreateClient(OldCLIENT_NAME);
                        _logger.LogInformation("Create Etisal for etisal access token.");

                        var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post,
                                                         new Uri(client.BaseAddress, TOKEN))
                        {
                            Content = tokenContent
                        };

                        var response = await client.SendAsync(httpRequestMessage);

                        _logger.LogInformation("Send request to etisal to get access token.");

                        return response;
                    });
                    // Whatever response the policy ends with is deserialized as the token, without
                    // a status check here; if all attempts end in an exception, it propagates to
                    // the catch below.
                    var content = data.Content;

                    accessToken = await content.ReadAsAsync<EtisalTokenResponse>();
                    _logger.LogInformation("Receive etisal access token successfully.");

                    // Overwrites any expired entry, so concurrent callers that all find it expired
                    // may each fetch and store a token.
                    memoryCache.Set(key, accessToken);

                }
                catch (Exception exception)
                {
                    _logger.LogError(exception, "Can't retrieve etisal access token.");
                    throw;
                }
            }
            return accessToken.AccessToken;
        }

        /// <summary>
        /// Returns the configured value exactly as stored; SendAsync uses it directly as the Basic
        /// credential, with no encoding added.
        /// </summary>
        private string GetToken()
        {
            // For TCC
            var tokenn = appSettings.TCCConfig.Token;
            return tokenn;

        }

        /// <summary>
        /// Checks run in order 500, 400, then any other non-200 status. For a 400 the first
        /// matching substring wins, e.g. "Ticket Not Found" gives NotFound.
        /// </summary>
        private async Task ValidateResponseCode(HttpResponseMessage httpResponseMessage)
        {
            if (httpResponseMessage.StatusCode == HttpStatusCode.InternalServerError)
            {
                _logger.LogError("Unsuccessfull Etisal response. Message: {message}", httpResponseMessage.ReasonPhrase);
                throw new KSAException(KSAExceptionCode.Huawei.InternalServerError);

            }
            // Reads the body as EtisalBadResponse, so a 400 must carry a JSON body with a non-null
            // Message.
            if (httpResponseMessage.StatusCode == HttpStatusCode.BadRequest)
            {
                var response = await httpResponseMessage.Content.ReadAsAsync<EtisalBadResponse>();
                _logger.LogError("Unsuccessfull Etisal response. Message: {message}", response.Message);
                if (response.Message.Contains("same data"))
                {
                    throw new KSAException(KSAExceptionCode.Etisal.SameData);
                }

                if (response.Message.Contains("Wrong Mobile Number"))
                {
                    throw new KSAException(KSAExceptionCode.Etisal.WrongMobileNumber);
                }

                if (response.Message.Contains("Not Found"))
                {
                    throw new KSAException(KSAExceptionCode.Etisal.NotFound);
                }
                throw new KSAException(KSAExceptionCode.Huawei.BadRequest);
            }
            // Covers every remaining non-200 status, such as 201, 401 or 404, and maps all of them
            // to the BadRequest code.
            if (httpResponseMessage.StatusCode != HttpStatusCode.OK)
            {
                _logger.LogError("Unsuccessfull Etisal response. Message: {message}", httpResponseMessage.ReasonPhrase);
                throw new KSAException(KSAExceptionCode.Huawei.BadRequest);
            }
        }

        /// <summary>
        /// Retries on HttpRequestException, 5xx or 408 responses and the listed exceptions, up to 3
        /// times after the first try, waiting 1, 2 and then 3 seconds.
        /// </summary>
        private IAsyncPolicy<HttpResponseMessage> GetRetryPolicy() =>
            HttpPolicyExtensions
                    .HandleTransientHttpError()
                    .Or<TimeoutException>()
                    .Or<System.IO.IOException>()
                    .Or<TaskCanceledException>()
                    .Or<SocketException>()
                    .WaitAndRetryAsync(3, retryCount => TimeSpan.FromSeconds(retryCount)
            , (outcome, timespan, retryAttempt, context) =>
            {
                // Logs the exception message when there is one, otherwise the status code of the
                // failed response.
                _logger.LogError($"Error '{outcome.Exception?.Message ?? outcome.Result?.StatusCode.ToString()}' at etisal base service retry #{retryAttempt} time span: {timespan}.");
            });
    }
}

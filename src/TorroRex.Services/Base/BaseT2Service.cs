/*
 * Sends JSON requests to the named T2 client from IHttpClientFactory and records calls through the
 * outgoing log entry service. Each call creates a client by name, sets a Basic authorization
 * header from the T2 settings and resolves the path against the client's base address. Status
 * codes are then mapped to KSAException codes. A KSAException passes straight to the caller, and
 * any other exception is logged and rethrown unchanged.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.T2Models;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using TorroRex.Entities.Database;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Base
{
    /// <summary>
    /// Provides a base class to handle HTTP requests to the T2 service.
    /// </summary>
    public abstract class BaseT2Service : BaseService
    {
        protected const string CLIENT_NAME = "T2";
        public const int SUCCESS_CODE = 200;
        private readonly IHttpClientFactory _httpClientFactory;
        /// <summary>
        /// Hides the base logger. Its category is BaseITGService, so messages from this class are
        /// filed under that type and not under the concrete service.
        /// </summary>
        private readonly ILogger<BaseITGService> _logger;
        protected readonly IoutgoingLogEntryService _outgoingLogEntryService;

        protected BaseT2Service(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
            _logger = serviceProvider.GetRequiredService<ILogger<BaseITGService>>();
            _outgoingLogEntryService = serviceProvider.GetOutgoingLogEntryService();
        }


        protected BaseT2Service(IServiceProvider serviceProvider, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, httpContextAccessor)
        {
            _httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
            _logger = serviceProvider.GetRequiredService<ILogger<BaseITGService>>();
            _outgoingLogEntryService = serviceProvider.GetOutgoingLogEntryService();
        }

        protected BaseT2Service(IServiceProvider serviceProvider, IMemoryCache memoryCache, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, memoryCache, httpContextAccessor)
        {
            _httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
            _logger = serviceProvider.GetRequiredService<ILogger<BaseITGService>>();
            _outgoingLogEntryService = serviceProvider.GetOutgoingLogEntryService();
        }

        /// <summary>
        /// The checks run in this order, so an empty uri is reported before a null body. Only a 200
        /// response returns true, and every other status throws, so callers never receive false.
        /// </summary>
        public async Task<bool> SendPostAsync<T>(HttpMethod httpMethod, string uri, T body) where T : EnableAdsRequest
        {
            if (string.IsNullOrEmpty(uri))
                throw new KSAException(KSAExceptionCode.Semati360003);

            if (body == null)
                throw new KSAException(KSAExceptionCode.Semati360002);

            try
            {
                var client = _httpClientFactory.CreateClient(CLIENT_NAME);

                // Each CreateClient call returns a new HttpClient, so these default headers apply
                // only to this request. The configured ApiToken is sent as the Basic parameter
                // exactly as it is stored.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", _config.T2Config.ApiToken);

                _logger.LogInformation("T2 service request body: {body}", JsonSerializer.Serialize(body));
                var json = new StringContent(
                       JsonSerializer.Serialize(body),
                       Encoding.UTF8,
                       "application/json");
                // The uri is resolved against the named client's BaseAddress, so callers normally
                // pass a relative path.
                var request = new HttpRequestMessage(httpMethod, new Uri(client.BaseAddress, uri)) { Content = json };
                HttpResponseMessage response = await client.SendAsync(request);

                // The entry is written before the status checks, so failed calls are recorded too.
                // IsFail is true for any status other than 200, and EndPoint is the current
                // incoming request path, or null outside a request.
                await _outgoingLogEntryService.Add(new OutgoingLogEntry
                {
                    RequestUrl = uri,
                    Request = JsonSerializer.Serialize(body),
                    ThirdParty = CLIENT_NAME,
                    IsFail = response.StatusCode == HttpStatusCode.OK ? false : true,
                    EndPoint = _httpContextAccessor?.HttpContext?.Request?.Path.Value
                });

                // A 500 is tested first because it is also a non-200 status and would otherwise
                // get the generic General99999 code.
                if (response.StatusCode == HttpStatusCode.InternalServerError)
                    throw new KSAException(KSAExceptionCode.General10716);

                if (response.StatusCode != HttpStatusCode.OK)
                    throw new KSAException(KSAExceptionCode.General99999);

                return true;
            }
            catch (Exception ex) when (!ex.GetType().Equals(typeof(KSAException)))
            {
                _logger.LogError(ex, "Unexpected error in Base T2 service: ");
                throw;
            }
        }

        /// <summary>
        /// Returns the JSON boolean that the T2 service sends back. An empty uri throws before any
        /// request is made.
        /// </summary>
        public async Task<bool> SendGetAsync(string uri)
        {
            if (string.IsNullOrEmpty(uri))
                throw new KSAException(KSAExceptionCode.DTone360003);

            try
            {
                var client = _httpClientFactory.CreateClient(CLIENT_NAME);

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", _config.T2Config.ApiToken);

                var request = new HttpRequestMessage(HttpMethod.Get, new Uri(client.BaseAddress, uri));
                HttpResponseMessage response = await client.SendAsync(request);

                // Both status checks run before the log entry is added, so only 200 responses are
                // recorded here and IsFail is always false at that point.
                if (response.StatusCode == HttpStatusCode.InternalServerError)
                    throw new KSAException(KSAExceptionCode.DTone360001);

                if (response.StatusCode != HttpStatusCode.OK)
                    throw new KSAException(KSAExceptionCode.General99999);


                var responseString = await response.Content.ReadAsStringAsync();
                // The body must be exactly JSON true or false. Anything else makes Deserialize
                // throw a JsonException, which the catch below logs and rethrows.
                var convertedResponse = JsonSerializer.Deserialize<bool>(responseString);

                _logger.LogInformation("Deserialized T2 service response: {resp}", JsonSerializer.Serialize(convertedResponse));
                await _outgoingLogEntryService.Add(new OutgoingLogEntry
                {
                    RequestUrl = uri,
                    ThirdParty = CLIENT_NAME,
                    Response = convertedResponse.ToString(),
                    IsFail = response.StatusCode == HttpStatusCode.OK ? false : true,
                    EndPoint = _httpContextAccessor?.HttpContext?.Request?.Path.Value
                });
                
                return convertedResponse;
            }
            catch (Exception ex) when (!ex.GetType().Equals(typeof(KSAException)))
            {
                _logger.LogError(ex, "Unexpected error in Base T2 service: ");
                throw;
            }
        }
    }
}

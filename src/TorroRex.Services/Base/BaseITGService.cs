/*
 * Sends JSON requests to the ITG HTTP service and maps the numeric code in its replies to
 * KSAException codes. SendAsync checks its arguments, adds the RBM-Auth-Token header, sends the
 * serialized body to a path relative to the named client's base address and deserializes the reply
 * through ConvertResponseAsync. SendAsyncICT then checks the reply's code through
 * ValidateResponseCode and Validate, while SendAsyncElgibility returns the reply unchecked.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Configuration;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.ITGModels;
using TorroRex.Entities.Database;
using TorroRex.Services.Services.Contracts;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace TorroRex.Services.Base
{
    public abstract class BaseITGService : BaseService
    {
        /// <summary>
        /// Name of the registered HttpClient; its BaseAddress is what request paths are resolved
        /// against.
        /// </summary>
        protected const string CLIENT_NAME = "ITG";
        /// <summary>
        /// Codes compared with the code field of the JSON reply, not with HTTP status; 401 and 402
        /// get their own exception codes in Validate.
        /// </summary>
        public const int SUCCESS_CODE = 200;
        public const int InvalidNumber = 401;
        public const int Insuffiecient_Balance = 402;

        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ILogger<BaseITGService> _logger;
        protected readonly IoutgoingLogEntryService _outgoingLogEntryService;
        protected ConfigurationSettings Configurations => _config;

        protected BaseITGService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
            _logger = serviceProvider.GetRequiredService<ILogger<BaseITGService>>();
        }

        protected BaseITGService(IServiceProvider serviceProvider, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, httpContextAccessor)
        {
            _httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
            _logger = serviceProvider.GetRequiredService<ILogger<BaseITGService>>();
            _outgoingLogEntryService = serviceProvider.GetOutgoingLogEntryService();
        }

        protected BaseITGService(IServiceProvider serviceProvider, IMemoryCache memoryCache, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, memoryCache, httpContextAccessor)
        {
            _httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
            _logger = serviceProvider.GetRequiredService<ILogger<BaseITGService>>();
            _outgoingLogEntryService = serviceProvider.GetOutgoingLogEntryService();
        }

        public async Task<R> SendAsync<T, R>(HttpMethod httpMethod, string uri, string token, T body = null) where T : class where R : class
        {
            try
            {
                // Arguments are checked before any client is created; a POST needs a body, other
                // methods may send none.
                if (string.IsNullOrEmpty(uri)) throw new KSAException(KSAExceptionCode.Semati360003);
                if (body == null && httpMethod == HttpMethod.Post) throw new KSAException(KSAExceptionCode.Semati360002);

                using (var client = _httpClientFactory.CreateClient(CLIENT_NAME))
                {
                    client.DefaultRequestHeaders.Add("RBM-Auth-Token", token);

                    _logger.LogInformation("ITG service request body: {body}", JsonSerializer.Serialize(body));

                    var content = body != null ? new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json") : null;

                    // The relative uri joins BaseAddress by standard Uri rules: a base ending in
                    // api/ plus orders/1 gives api/orders/1, while a base ending in api without
                    // the slash gives orders/1.
                    HttpRequestMessage httpRequestMessage = new HttpRequestMessage(httpMethod, new Uri(client.BaseAddress, uri)) { Content = content };

                    var response = await client.SendAsync(httpRequestMessage);

                    // Only HTTP 500 is mapped here; other error statuses still go on to
                    // deserialization.
                    if (response.StatusCode == HttpStatusCode.InternalServerError) throw new KSAException(KSAExceptionCode.ITG230003);

                    var deserialized = await ConvertResponseAsync<T, R>(response);

                    // Wrapped so a failure while serializing the log line cannot lose a reply
                    // already received.
                    try
                    {
                        _logger.LogInformation("Deserialized ITG service response: {resp}", JsonSerializer.Serialize(deserialized));
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError("Error on Deserialized ITG service response", ex.Message);
                    }

                    return deserialized;
                }
            }
            catch (Exception ex) when (ex.GetType() != typeof(KSAException))
            {
                // The filter compares the exact type, so a KSAException leaves unlogged while
                // anything else, even a type derived from it, is logged; throw keeps the stack
                // trace.
                _logger.LogError(ex, "Unexpected error in Base ITG service: ");
                throw;
            }
        }

        public async Task<R> SendAsyncICT<T, R>(HttpMethod httpMethod, string uri, string token, T body = null) where T : class where R : BaseITGResponse
        {
            var response = await SendAsync<T, R>(httpMethod, uri, token, body);
            ValidateResponseCode(response.code, response.msg);
            return response;
        }

        public async Task<R> SendAsyncElgibility<T, R>(HttpMethod httpMethod, string uri, string token, T body = null) where T : class where R : BaseITGResponse
        {
            // No code check, so a reply with code 401 or 402 comes back as a normal result for the
            // caller to inspect.
            var response = await SendAsync<T, R>(httpMethod, uri, token, body);
            return response;
        }

        /// <summary>
        /// Builds R from the content stream with System.Text.Json, then drains the stream; a
        /// failure while draining is only logged and the built object is still returned.
        /// </summary>
        public virtual async Task<R> ConvertResponseAsync<T, R>(HttpResponseMessage message) where T : class
        {
            using (var contentStream = await message.Content.ReadAsStreamAsync())
            {
                var deserialized = await JsonSerializer.DeserializeAsync<R>(contentStream);

                using (var sr = new StreamReader(contentStream))
                {
                    try
                    {
                        await sr.ReadToEndAsync();
                    }
                    catch (Exception)
                    {
                        _logger.LogError("Can't read ITG service response!");
                    }
                    return deserialized;
                }
            }
        }

        /// <summary>
        /// Any non-200 code is logged and thrown: 401 as ITG230401, 402 as ITG230014 and every
        /// other code as ITG230002. Virtual so a derived service can map more codes.
        /// </summary>
        public virtual void Validate(int responseCode, string message)
        {
            if (responseCode != SUCCESS_CODE)
            {
                _logger.LogError("Unsuccessfull ITG response.Code : {Code} Message: {message}", responseCode, message);
                switch (responseCode)
                {
                    case InvalidNumber:
                        throw new KSAException(KSAExceptionCode.ITG230401);
                    case Insuffiecient_Balance:
                        throw new KSAException(KSAExceptionCode.ITG230014);
                    default:
                        throw new KSAException(KSAExceptionCode.ITG230002);
                }
            }
        }

        /// <summary>
        /// Keeps Validate from being called for code 200 even if an override of it drops its own
        /// check.
        /// </summary>
        private void ValidateResponseCode(int responseCode, string message)
        {
            if (responseCode != SUCCESS_CODE)
            {
                Validate(responseCode, message);
            }
        }
    }
}

/*
 * Wraps calls to an external HTTP service. Each request body is serialized to JSON, sent through a
 * named client from IHttpClientFactory, and the reply is deserialized into a caller-chosen
 * response type. Validation then turns failures into KSAException values. A 500 reply is mapped
 * before any parsing, and the maintenance flag in configuration chooses between two exception
 * codes. SendAsync checks a numeric Code, SendActivationAsync checks a Status/Message pair against
 * a fixed code table, and SendCheckStatusAsync returns its result unchecked. GenerateOperatorTCN
 * builds a time-stamped identifier from a random source.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Configuration;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.SematiModels;
using TorroRex.Entities.Database.Models.Semati;
using TorroRex.Services.Services.Contracts;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace TorroRex.Services.Base
{
    /// <summary>
    /// Derived services reach the shared settings through _appSettings, get logging and validation
    /// for free, and can override ConvertResponseAsync and Validate to change how replies are
    /// parsed and judged.
    /// </summary>
    public abstract class BaseSematiService : BaseService
    {

        /// <summary>
        /// The only result.Code value that SendAsync accepts; any other value reaches Validate and
        /// throws.
        /// </summary>
        public const int SUCCESS_CODE = 600;
        /// <summary>
        /// Named client for SendAsync; its BaseAddress must be configured, because every request
        /// URI is resolved against it.
        /// </summary>
        private const string CLIENT_NAME = "Semati";
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IRandomGeneratorService _rng;
        private readonly ILogger<BaseSematiService> _logger;
        /// <summary>
        /// Private alias of _config, the same object exposed to derived classes as _appSettings.
        /// </summary>
        private ConfigurationSettings bnm => _config;
        protected ConfigurationSettings _appSettings => _config;


        /// <summary>
        /// Both constructors resolve the same three services with GetRequiredService, so a missing
        /// registration throws here rather than at the first request.
        /// </summary>
        protected BaseSematiService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
            _rng = serviceProvider.GetRequiredService<IRandomGeneratorService>();
            _logger = serviceProvider.GetRequiredService<ILogger<BaseSematiService>>();
        }

        /// <summary>
        /// Same as the other constructor, but it also hands the memory cache to the base class.
        /// </summary>
        protected BaseSematiService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
            _rng = serviceProvider.GetRequiredService<IRandomGeneratorService>();
            _logger = serviceProvider.GetRequiredService<ILogger<BaseSematiService>>();
        }

        /// <summary>
        /// Generic send for calls that answer with a numeric Code. Guards run first, then
        /// serialize, send, map 500, deserialize, log and check Code; a Code other than
        /// SUCCESS_CODE throws instead of returning.
        /// </summary>
        public async Task<R> SendAsync<T, R>(HttpMethod httpMethod, string uri, T body)
            where T : BaseSematiRequest
            where R : BaseSematiResponse
        {
            // An empty URI is checked before a null body, so a call with both wrong reports the
            // URI code.
            if (string.IsNullOrEmpty(uri))
                throw new KSAException(KSAExceptionCode.Semati.Uri);
            else if (body == null)
                throw new KSAException(KSAExceptionCode.Semati.Body);

            try
            {
                var httpClient = _httpClientFactory.CreateClient(CLIENT_NAME);


                // The body is serialized for this log line before ApiKey is assigned below, so the
                // log shows the body as the caller passed it.
                _logger.LogInformation("Semati service request body: {body}", JsonSerializer.Serialize(body));

                // Any key the caller set is overwritten from configuration on every call.
                body.ApiKey = bnm.Semati.ApiKey;

                var content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
                var request = new HttpRequestMessage(httpMethod, new Uri(httpClient.BaseAddress, uri))
                {
                    Content = content
                };

                var response = await httpClient.SendAsync(request);

                // Only status 500 is mapped here; any other status, including 4xx, falls through
                // to deserialization and the Code check.
                if (response.StatusCode == HttpStatusCode.InternalServerError)
                {
                    // The maintenance flag changes only which exception code is raised, not
                    // whether one is raised.
                    if (bnm.General.EnableMaintenaceModeForActivation)
                    {
                        throw new KSAException(KSAExceptionCode.Semati.Gateway);
                    }
                    else
                    {
                        throw new KSAException(KSAExceptionCode.Semati.General);
                    }
                }

                // A body that is not valid JSON for R throws here and is logged by the outer
                // catch.
                var result = await ConvertResponseAsync<T, R>(response);

                // Logging sits in its own try so a failure while serializing the result for the
                // log does not abort an otherwise valid call.
                try
                {
                    _logger.LogInformation("Deserialized semati service response: Code : {code} , Message : {Message}", result.Code, result.Message);
                    _logger.LogInformation("Deserialized semati service response: {resp}", JsonSerializer.Serialize(result));
                }
                catch (Exception deserializeException)
                {
                    _logger.LogError("Error on Deserialized semati service response", deserializeException.Message);
                }

                // Throws for any Code other than SUCCESS_CODE; the return below is reached only on
                // success.
                ValidateResponseCode(result.Code, result.Message);

                return result;
            }
            catch (Exception e) when (e.GetType() != typeof(KSAException))
            {
                _logger.LogError(e, "Unexpected error in Base Semati service: ");
                throw;
            }
        }

        /// <summary>
        /// Status strings matched by ValidateClientActivationResponse; each maps to a same-named
        /// code in KSAExceptionCode.SematiActivationProcess.
        /// </summary>
        private const string TRANSACTION_HAS_EXPIRED = "400-N069";
        private const string AUTHORIZATION_FAILURE = "400-N005 ";
        private const string DATA_IS_NOT_AVAILABLE = "400-N006";
        private const string INCORRECT_URL = "400-N007";
        private const string REQUEST_MODEL_IS_INVALID = "400-N008";
        private const string TRANSACTION_ID_NOT_CORRECT = "400-N014";
        private const string TOO_MANY_HTTP_REQUESTS = "400-N021";
        private const string THERE_IS_AN_ACTIVE_TRANSACTION = "400-N100";
        private const string HTTP_TIMEOUT = "400-N109";
        private const string DEFAULTET_ERROR = "400-N999";
        private const string NOT_FOUND = "404-C001";
        private const string DMETHOD_NOT_ALLOWED = "405-C001";
        private const string BIND_EXCEPTION = "400-C002";
        private const string METHOD_ARGUMENT_NOT_VALID = "400-C003";
        private const string MISSING_SERVLET_REQUEST_PART = "400-C004";
        private const string METHOD_ARGUMENT_TYPE_MISMATCH = "400-C005";
        private const string TYPE_MISMATCH = "400-C006";
        private const string CONSTRAINT_VIOLATION = "400-C007";
        private const string MISSING_SERVLET_REQUEST_PARAMETER = "400-C008";
        private const string PROVIDER_IS_NOT_REACHABLE = "500-C001";
        /// <summary>
        /// Activation variant. It uses its own named client, sets no ApiKey, may add a client-IP
        /// header, and judges the reply by Status and Message instead of a numeric Code.
        /// </summary>
        public async Task<R> SendActivationAsync<T, R>(HttpMethod httpMethod, string uri, T body, string clientIPAddress)
            where T : InitiateActivationRequest
            where R : InitiateActivationResponse
        {
            if (string.IsNullOrEmpty(uri))
                throw new KSAException(KSAExceptionCode.Semati.Uri);
            else if (body == null)
                throw new KSAException(KSAExceptionCode.Semati.Body);

            try
            {
                // A separate named client, so its base address and handlers come from a
                // registration other than CLIENT_NAME's.
                var httpClient = _httpClientFactory.CreateClient("ActivateSematiClient");


                _logger.LogTrace("Nafath service request body: {body}", JsonSerializer.Serialize(body));

                var content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
                var request = new HttpRequestMessage(httpMethod, new Uri(httpClient.BaseAddress, uri))
                {
                    Content = content
                };
                // The caller's IP is forwarded only when configuration reports preproduction;
                // otherwise clientIPAddress is ignored.
                if (bnm.General.IsPreproduction())
                {
                    request.Headers.Add("X-USER-IP", clientIPAddress);
                }
                _logger.LogTrace("Nafath Request URL: {Url}", request.RequestUri);

                var response = await httpClient.SendAsync(request);

                // HttpClient.SendAsync buffers the content by default, so reading it as a string
                // here still lets ConvertResponseAsync read it again below.
                string responseContent = await response.Content.ReadAsStringAsync();
                _logger.LogTrace("Nafath Response -> StatusCode: {StatusCode}, Body: {Body}",
                               response.StatusCode, responseContent);

                // Same 500 mapping as SendAsync, checked after the body is logged so the failing
                // reply is still traced.
                if (response.StatusCode == HttpStatusCode.InternalServerError)
                {
                    if (bnm.General.EnableMaintenaceModeForActivation)
                    {
                        throw new KSAException(KSAExceptionCode.Semati.Gateway);
                    }
                    else
                    {
                        throw new KSAException(KSAExceptionCode.Semati.General);
                    }
                }

                var result = await ConvertResponseAsync<T, R>(response);

                try
                {

                    _logger.LogInformation("Deserialized Nafath service response: {resp}", JsonSerializer.Serialize(result));
                }
                catch (Exception deserializeException)
                {
                    _logger.LogError("Error on Deserialized Nafath service response", deserializeException.Message);
                }

                // Throws when the reply carries any Status or Message, so success here means both
                // came back null or empty.
                ValidateClientActivationResponse(result.Status, result.Message);
                return result;
            }
            catch (Exception e) when (e.GetType() != typeof(KSAException))
            {
                _logger.LogError(e, "Unexpected error in Base Nafath service while initiate activation: ");
                throw;
            }
        }

        /// <summary>
        /// Status-check variant. It shares the guards, the header rule and the 500 mapping with
        /// SendActivationAsync, but applies no validation to the deserialized result.
        /// </summary>
        public async Task<R> SendCheckStatusAsync<T, R>(HttpMethod httpMethod, string uri, T body, string clientIPAddress)
            where T : CheckStatusRequest
            where R : CheckStatusResponse
        {
            if (string.IsNullOrEmpty(uri))
                throw new KSAException(KSAExceptionCode.Semati.Uri);
            else if (body == null)
                throw new KSAException(KSAExceptionCode.Semati.Body);

            try
            {
                // A third named client, distinct from both the activation client and CLIENT_NAME.
                var httpClient = _httpClientFactory.CreateClient("ActivateSematiGatewayClient");

                _logger.LogTrace("Semati service request body: {body}", JsonSerializer.Serialize(body));

                var content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
                var request = new HttpRequestMessage(httpMethod, new Uri(httpClient.BaseAddress, uri))
                {
                    Content = content
                };
                if (bnm.General.IsPreproduction())
                {
                    request.Headers.Add("X-USER-IP", clientIPAddress);
                }

                var response = await httpClient.SendAsync(request);

                if (response.StatusCode == HttpStatusCode.InternalServerError)
                {
                    if (bnm.General.EnableMaintenaceModeForActivation)
                    {
                        throw new KSAException(KSAExceptionCode.Semati.Gateway);
                    }
                    else
                    {
                        throw new KSAException(KSAExceptionCode.Semati.General);
                    }
                }

                var result = await ConvertResponseAsync<T, R>(response);

                try
                {
                    _logger.LogInformation("Deserialized semati service response: {resp}", JsonSerializer.Serialize(result));
                }
                catch (Exception deserializeException)
                {
                    _logger.LogError("Error on Deserialized semati service response", deserializeException.Message);
                }

                // Returned without a Status or Code check; the caller must inspect the result
                // itself.
                return result;
            }
            catch (Exception e) when (e.GetType() != typeof(KSAException))
            {
                _logger.LogError(e, "Unexpected error in Base Semati service while initiate activation: ");
                throw;
            }
        }

        /// <summary>
        /// Deserializes R straight from the response stream and then drains whatever remains. A
        /// failure while draining is only logged, and the deserialized value is returned either
        /// way. Derived classes may override it, and all three send methods call it.
        /// </summary>
        public virtual async Task<R> ConvertResponseAsync<T, R>(HttpResponseMessage message) where T : class
        {

            // The using blocks dispose the reader and the stream once the result is returned.
            using (var contentStream = await message.Content.ReadAsStreamAsync())
            {
                // A JSON literal null yields null for a reference-type R, which the callers then
                // dereference when logging Code or Status.
                var deserialized = await JsonSerializer.DeserializeAsync<R>(contentStream);

                using (var sr = new System.IO.StreamReader(contentStream))
                {
                    try
                    {
                        await sr.ReadToEndAsync();
                    }
                    catch (Exception)
                    {
                        _logger.LogError("Can't read individual service response!");
                    }

                    return deserialized;
                }
            }
        }

        /// <summary>
        /// Builds an operator transaction identifier from the current UTC time and a random number.
        /// </summary>
        public async Task<string> GenerateOperatorTCN()
        {
            var utcNow = DateTime.UtcNow;
            // Produces "USM_", then 14 digits of UTC time (year, month, day, hour, minute,
            // second), then the random value padded to three digits; for example, 7 becomes "007".
            // Two calls in the same second differ only by that random suffix.
            var newOperatorTCN = $"USM_{utcNow:yyyyMMddHHmmss}{(await _rng.Range(1, 999)):000}";

            return newOperatorTCN;
        }

        /// <summary>
        /// Public and virtual so derived services can judge codes differently. The default logs any
        /// code other than SUCCESS_CODE and throws, and returns quietly on success.
        /// </summary>
        public virtual void Validate(int responseCode, string message)
        {
            if (responseCode != SUCCESS_CODE)
            {
                _logger.LogError("Unsuccessfull Semati response.Code : {Code} Message: {message}", responseCode, message);
                // With maintenance mode on, the thrown code is Rejection instead of Failed.
                if (bnm.General.EnableMaintenaceModeForActivation)
                {
                    throw new KSAException(KSAExceptionCode.Semati.Rejection);
                }
                else
                {
                    throw new KSAException(KSAExceptionCode.Semati.Failed);
                }
            }
        }

        /// <summary>
        /// Called only by SendAsync after deserialization. The pre-check means an override of
        /// Validate is never invoked for successful codes.
        /// </summary>
        private void ValidateResponseCode(int responseCode, string message)
        {
            if (responseCode != SUCCESS_CODE)
            {

                Validate(responseCode, message);
            }
        }

        /// <summary>
        /// Any non-empty status or message counts as failure, even a message with an empty status.
        /// Only when both are null or empty does it return without throwing.
        /// </summary>
        private void ValidateClientActivationResponse(string status, string message)
        {
            if (!string.IsNullOrEmpty(status) || !string.IsNullOrEmpty(message))
            {
                _logger.LogError("Unsuccessfull Semati Activate Client  response.status : {status} Message: {message}", status, message);
                // Maintenance mode takes priority, so the status table below is consulted only
                // when the flag is off.
                if (bnm.General.EnableMaintenaceModeForActivation)
                {
                    throw new KSAException(KSAExceptionCode.Semati.Rejection);
                }
                else
                {
                    // Cases compare exact, case-sensitive strings; for example, status "400-N014"
                    // throws TRANSACTION_ID_NOT_CORRECT.
                    switch (status)
                    {
                        case TRANSACTION_HAS_EXPIRED:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.TRANSACTION_HAS_EXPIRED);
                            }
                        case AUTHORIZATION_FAILURE:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.AUTHORIZATION_FAILURE);
                            }
                        case INCORRECT_URL:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.INCORRECT_URL);
                            }
                        case DATA_IS_NOT_AVAILABLE:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.DATA_IS_NOT_AVAILABLE);
                            }
                        case REQUEST_MODEL_IS_INVALID:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.REQUEST_MODEL_IS_INVALID);
                            }
                        case TRANSACTION_ID_NOT_CORRECT:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.TRANSACTION_ID_NOT_CORRECT);
                            }
                        case TOO_MANY_HTTP_REQUESTS:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.TOO_MANY_HTTP_REQUESTS);
                            }
                        case THERE_IS_AN_ACTIVE_TRANSACTION:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.THERE_IS_AN_ACTIVE_TRANSACTION);
                            }
                        case HTTP_TIMEOUT:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.HTTP_TIMEOUT);
                            }
                        case DEFAULTET_ERROR:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.DEFAULTET_ERROR);
                            }
                        case NOT_FOUND:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.NOT_FOUND);
                            }
                        case DMETHOD_NOT_ALLOWED:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.DMETHOD_NOT_ALLOWED);
                            }
                        case BIND_EXCEPTION:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.BIND_EXCEPTION);
                            }
                        case METHOD_ARGUMENT_NOT_VALID:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.METHOD_ARGUMENT_NOT_VALID);
                            }
                        case MISSING_SERVLET_REQUEST_PART:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.MISSING_SERVLET_REQUEST_PART);
                            }
                        case METHOD_ARGUMENT_TYPE_MISMATCH:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.METHOD_ARGUMENT_TYPE_MISMATCH);
                            }
                        case TYPE_MISMATCH:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.TYPE_MISMATCH);
                            }
                        case CONSTRAINT_VIOLATION:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.CONSTRAINT_VIOLATION);
                            }
                        case MISSING_SERVLET_REQUEST_PARAMETER:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.MISSING_SERVLET_REQUEST_PARAMETER);
                            }
                        case PROVIDER_IS_NOT_REACHABLE:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.PROVIDER_IS_NOT_REACHABLE);
                            }
                        // Catches any status not in the table, including a null or empty status
                        // when only Message was set. For example, status null with message "x"
                        // lands here.
                        default:
                            {
                                throw new KSAException(KSAExceptionCode.SematiActivationProcess.SATIM_IS_NOT_REACHABLE);
                            }
                    }


                }

            }
        }
    }
}

/*
 * Calls the endpoints behind the named HttpClient, adding a configured x-api-key header to each
 * request. SendAsync sends a JSON body and reads a CreateCustomerResponse, turning any non-success
 * status into a KSAException. GetAsync passes the phone number as a query parameter and reads a
 * CheckCustomerResponse, turning only status 500 into one. Both throw KSAException when
 * deserialization yields null, and log and rethrow every exception not exactly of type
 * KSAException.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Configuration;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Absher;
using TorroRex.Entities.API.Models.Prireno;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace TorroRex.Services.Base
{
    public abstract class BasePrirenoService : BaseService
    {
        /// <summary>
        /// Registration name of the HttpClient; it needs a BaseAddress, since each address is built
        /// with new Uri(BaseAddress, uri).
        /// </summary>
        private const string CLIENT_NAME = "PrireNo";
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ILogger<BaseDingService> _logger;        
        private ConfigurationSettings bnm => _config;

        protected BasePrirenoService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
            _logger = serviceProvider.GetRequiredService<ILogger<BaseDingService>>();            
        }

        /// <summary>
        /// The body must already be serialized JSON text. An empty uri or a null body throws
        /// KSAException before any network call.
        /// </summary>
        public async Task<CreateCustomerResponse> SendAsync<T>(HttpMethod httpMethod, string uri, string body) where T : CreateCustomerRequest
        {
            if (string.IsNullOrEmpty(uri) || body == null)
            {
                throw new KSAException(KSAExceptionCode.PrireNo.InvalidRequestBodyWithNotFound);
            }

            try
            {
                var httpClient = _httpClientFactory.CreateClient(CLIENT_NAME);
                _logger.LogInformation("Service request body: {body}", body);

                var httpRequestMessage = new HttpRequestMessage(httpMethod, new Uri(httpClient.BaseAddress, uri))
                {
                    Content = new StringContent(body, Encoding.UTF8, "application/json")
                };
                //added static api header
                httpRequestMessage.Headers.Add("x-api-key", bnm.PrireNo.Api_key);
                // The key is set per request from configuration, so a changed setting applies to
                // the next call.
                var response = await httpClient.SendAsync(httpRequestMessage);

                // Any non-2xx status, for example 404, throws before the body is read, unlike
                // GetAsync.
                if (!response.IsSuccessStatusCode)
                {
                    throw new KSAException(KSAExceptionCode.General.UnexpectedError);
                }

                var responseString = await response.Content.ReadAsStringAsync();
                // Uses System.Text.Json defaults, where property names must match exactly unless
                // the model sets names. A body of "null" yields null, which is rejected below,
                // while malformed JSON throws JsonException, which the catch logs and rethrows.
                var result = JsonSerializer.Deserialize<CreateCustomerResponse>(responseString);
                if (result == null)
                {
                    throw new KSAException(KSAExceptionCode.General.UnexpectedErrorWithoutNotification, "Failed to deserialize API response.");
                }
                // Parses the response text a second time just to produce the log entry.
                _logger.LogInformation("Deserialized service response: {resp}", JsonSerializer.Deserialize<CreateCustomerResponse>(responseString));
                return result;
            }
            catch (Exception ex) when (ex.GetType() != typeof(KSAException))
            {
                _logger.LogError(ex, "Unexpected error in service call: ");
                throw;
            }
        }

        /// <summary>
        /// The caller chooses the HTTP method. A null or empty phone number leaves the uri without
        /// a query.
        /// </summary>
        public async Task<CheckCustomerResponse> GetAsync(HttpMethod httpMethod, string uri, string phoneNumber)
        {
            if (string.IsNullOrEmpty(uri))
            {
                throw new KSAException(KSAExceptionCode.PrireNo.InvalidRequestBodyWithNotFound);
            }

            try
            {
                var httpClient = _httpClientFactory.CreateClient(CLIENT_NAME);
                _logger.LogInformation("Service request phoneNumber: {phoneNumber}", phoneNumber);

                // The phone number is URL-encoded, so "+123" becomes "?phone=%2B123".
                uri = string.IsNullOrEmpty(phoneNumber) ? uri : uri + $"?phone={WebUtility.UrlEncode(phoneNumber)}";
                // The raw phone number, or an empty string, is also sent as the request body,
                // labelled as JSON.
                var httpRequestMessage = new HttpRequestMessage(httpMethod, new Uri(httpClient.BaseAddress, uri))
                {
                    Content = new StringContent(phoneNumber ?? string.Empty, Encoding.UTF8, "application/json")
                };

                httpRequestMessage.Headers.Add("x-api-key", bnm.PrireNo.Api_key);
                var response = await httpClient.SendAsync(httpRequestMessage);

                // Only status 500 throws here; bodies of other statuses such as 404 are still
                // parsed as CheckCustomerResponse.
                if (response.StatusCode == HttpStatusCode.InternalServerError)
                {
                    throw new KSAException(KSAExceptionCode.General.UnexpectedError);
                }

                var responseString = await response.Content.ReadAsStringAsync();
                var result = JsonSerializer.Deserialize<CheckCustomerResponse>(responseString);
                if (result == null)
                {
                    throw new KSAException(KSAExceptionCode.General.UnexpectedErrorWithoutNotification, "Failed to deserialize API response.");
                }
                _logger.LogInformation("Deserialized service response: {resp}", JsonSerializer.Deserialize<CreateCustomerResponse>(responseString));
                return result;
            }
            catch (Exception ex) when (ex.GetType() != typeof(KSAException))
            {
                _logger.LogError(ex, "Unexpected error in service call: ");
                throw;
            }
        }
    }
}

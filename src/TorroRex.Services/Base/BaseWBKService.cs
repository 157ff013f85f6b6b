/*
 * Wraps calls to the named WBK HTTP client. Both send methods create the client, attach a Bearer
 * token and a separate token header from the WBK settings, and resolve the uri against the
 * client's base address. The POST path checks the HTTP status, deserializes a TicketsResponse and
 * turns a non-success status field into a KSAException through ValidateResponseCode. The GET path
 * treats only a 500 as an error and returns null on unexpected failures. ConvertResponseAsync does
 * the JSON reading for both paths and can be overridden by subclasses.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Configuration;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.WBK;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace TorroRex.Services.Base
{
    /// <summary>
    /// Provides a base class to handle HTTP requests to the WBK service.
    /// inherits from the base service.
    /// </summary>
    public abstract class BaseWBKService : BaseService
    {
        private const string CLIENT_NAME = "WBK";
        /// <summary>
        /// These values are compared with the code field in the response body, not with the HTTP
        /// status. The HTTP status must already be 200 before the POST path reads them.
        /// </summary>
        public const string NO_EVENTS = "404";
        public const string NO_TICKETS = "422";

        private readonly IHttpClientFactory _httpClientFactory;
        /// <summary>
        /// Hides the BaseService logger with one whose category is BaseWBKService.
        /// </summary>
        private readonly ILogger<BaseWBKService> _logger;
        protected ConfigurationSettings Settings => _config;

        protected BaseWBKService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
            _logger = serviceProvider.GetRequiredService<ILogger<BaseWBKService>>();
        }

        /// <summary>
        /// Sends a Post request to the WBK API
        /// </summary>
        /// <typeparam name="T">The body type</typeparam>
        /// <param name="uri">The URI to the endpoint</param>
        /// <param name="body">The body to send</param>
        /// <returns>returns the deserialized json object</returns>
        public async Task<TicketsResponse> SendPostAsync<T>(HttpMethod httpMethod, string uri, T body) where T : TicketsRequest
        {
            // An empty uri and a null body share one code, so the caller cannot tell from the code
            // which input was missing.
            if (string.IsNullOrEmpty(uri))
                throw new KSAException(KSAExceptionCode.WBK950001);

            if (body == null)
                throw new KSAException(KSAExceptionCode.WBK950001);

            try
            {
                var client = _httpClientFactory.CreateClient(CLIENT_NAME);

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _config.WBK.BearerToken);
                // Add appends a value rather than replacing one. The client from CreateClient is
                // new, so it starts without this header.
                client.DefaultRequestHeaders.Add("token", _config.WBK.token);

                _logger.LogInformation("WBK service request body: {body}", JsonSerializer.Serialize(body));
                var json = new StringContent(
                       JsonSerializer.Serialize(body),
                       Encoding.UTF8,
                       "application/json");
               
                var request = new HttpRequestMessage(httpMethod, new Uri(client.BaseAddress, uri)) { Content = json };

                HttpResponseMessage response = await client.SendAsync(request);

                if (response.StatusCode == HttpStatusCode.InternalServerError)
                    throw new KSAException(KSAExceptionCode.General10716);

                if (response.StatusCode != HttpStatusCode.OK)
                    throw new KSAException(KSAExceptionCode.General99999);

                var convertedResponse = await ConvertResponseAsync<TicketsResponse>(response);

                _logger.LogInformation("Deserialized WBK service response: {resp}", JsonSerializer.Serialize(convertedResponse));

                // A non-empty status other than "success" always ends in an exception, so a
                // returned response has status "success" or an empty one. For example, status
                // "error" with code 422 throws WBK950002, and code 500 falls to General99999. The
                // status must not be null, because ToString is called on it.
                if (!string.IsNullOrEmpty(convertedResponse.status.ToString()) && convertedResponse.status.ToString() != "success")
                {
                    ValidateResponseCode(convertedResponse.code.ToString());
                }

                return convertedResponse;
            }
            catch (Exception ex) when (!ex.GetType().Equals(typeof(KSAException)))
            {
                _logger.LogError(ex, "Unexpected error in Base WBK service: ");
                throw;
            }
        }

        /// <summary>
        /// Sends a GET request to the WBK API
        /// </summary>
        /// <param name="uri">The URI to the endpoint</param>
        /// <returns>returns the deserialized json object</returns>
        public async Task<EventResponse> SendGetAsync(string uri)
        {
            if (string.IsNullOrEmpty(uri))
                throw new KSAException(KSAExceptionCode.WBK950001);

            try
            {
                var client = _httpClientFactory.CreateClient(CLIENT_NAME);

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _config.WBK.BearerToken);
                client.DefaultRequestHeaders.Add("token", _config.WBK.token);

                var request = new HttpRequestMessage(HttpMethod.Get, new Uri(client.BaseAddress, uri));

                HttpResponseMessage response = await client.SendAsync(request);
                var json = await response.Content.ReadAsStringAsync();

                // Unlike the POST path, a 404 or any other non-200 status does not throw here. The
                // body is still deserialized as an EventResponse.
                if (response.StatusCode == HttpStatusCode.InternalServerError)
                    throw new KSAException(KSAExceptionCode.WBK950004);

                var convertedResponse = await ConvertResponseAsync<EventResponse>(response);

                _logger.LogInformation("Deserialized WBK service response: {resp}", JsonSerializer.Serialize(convertedResponse));

                return convertedResponse;
            }
            catch (Exception ex) when (!ex.GetType().Equals(typeof(KSAException)))
            {
                _logger.LogError(ex, "Unexpected error in Base WBK service: ");
                return null;
            }
        }

        /// <summary>
        /// Never returns normally. Every code, including an unknown one, maps to a KSAException,
        /// with General99999 as the fallback.
        /// </summary>
        private static void ValidateResponseCode(string ErrorCode)
        {
            switch (ErrorCode)
            {
                case NO_EVENTS:
                    throw new KSAException(KSAExceptionCode.WBK950003);
                case NO_TICKETS:
                    throw new KSAException(KSAExceptionCode.WBK950002);
                default:
                    throw new KSAException(KSAExceptionCode.General99999);
            }
        }

        /// <summary>
        /// This method is aimed to convert the response read by the resource content from HTTP Content
        /// </summary>
        /// <typeparam name="R">The output type</typeparam>
        /// <param name="message">HTTP Content</param>
        /// <returns></returns>
        public virtual async Task<R> ConvertResponseAsync<R>(HttpResponseMessage message)
        {
            using (var contentStream = await message.Content.ReadAsStreamAsync())
            {
                var deserialized = await JsonSerializer.DeserializeAsync<R>(contentStream);

                using (var sr = new System.IO.StreamReader(contentStream))
                {
                    try
                    {
                        var json = await sr.ReadToEndAsync();
                    }
                    catch (Exception)
                    {
                        _logger.LogError("Can't read individual service response!");
                    }

                    return deserialized;
                }
            }
        }
    }
}

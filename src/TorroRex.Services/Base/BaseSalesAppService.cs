/*
 * Base for services that call the sales app over HTTP. Both public helpers serialize the request
 * to JSON and send it through the private Post with a bearer token, then read the whole body as
 * text. SendPostRequest treats any non-success status as a failure and throws, while
 * CheckPromissoryNote deserializes the body whatever the status, so its callers must read the
 * result itself to tell success from failure. Subclasses get the endpoint settings through
 * SalesApp.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TorroRex.Common.Configuration;
using TorroRex.Common.Exceptions;

namespace TorroRex.Services.Base
{
    public abstract class BaseSalesAppService : BaseService
    {
        private readonly IHttpClientFactory _httpClientFactory;

        protected BaseSalesAppService(IServiceProvider serviceProvider, IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, httpContextAccessor)
        {
            _httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
        }

        /// <summary>
        /// Shortcut to the sales-app section of the configuration held by the base service.
        /// </summary>
        protected SalesAppSettings SalesApp => _config.SalesApp;

        protected async Task<TResponse> SendPostRequest<TRequest, TResponse>(string url, string token, TRequest request)
        {
            var response = await Post(url, token, request);
            // The body is read before the status check so that a failed call can still log it and
            // carry it in the exception.
            var body = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError("Sales app answered {status} to {url}: {body}", (int)response.StatusCode, url, body);
                // The raw response body becomes the exception's message, so the caller sees what
                // the sales app returned.
                throw new KSAException(KSAExceptionCode.SalesApp.RequestFailed, body);
            }
            return JsonConvert.DeserializeObject<TResponse>(body);
        }

        protected async Task<TResponse> CheckPromissoryNote<TRequest, TResponse>(string url, string token, TRequest request)
        {
            var response = await Post(url, token, request);
            var body = await response.Content.ReadAsStringAsync();
            // Logged at trace level only and the status is not checked, so an error body is
            // deserialized into TResponse as if it were a normal answer.
            _logger.LogTrace("Sales app answered {status} to {url}: {body}", (int)response.StatusCode, url, body);
            return JsonConvert.DeserializeObject<TResponse>(body);
        }

        private async Task<HttpResponseMessage> Post<TRequest>(string url, string token, TRequest request)
        {
            // A fresh client from the factory for each call; the url must therefore be absolute,
            // since no base address is set here.
            var client = _httpClientFactory.CreateClient();
            var message = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json")
            };
            message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return await client.SendAsync(message);
        }
    }
}

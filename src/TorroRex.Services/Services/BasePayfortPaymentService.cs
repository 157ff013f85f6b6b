/*
 * Base for services that talk to the Payfort payment gateway. CreateBodyBase seeds a request with
 * the merchant's credentials and language, GetSignatureForHashing builds the text to sign from
 * that request, and GetHashedString turns it into the lowercase SHA-256 hex that goes in the
 * signature field; GetPayfortSignature builds the same text from a response so it can be compared.
 * Post sends the JSON through the named PayFort client, records the request and response in the
 * outgoing log, and returns null for any non-success status.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.PaymentModels.Base;
using TorroRex.Entities.API.Models.PaymentModels.DTO;
using TorroRex.Entities.Database;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public abstract class BasePayfortPaymentService : BaseService
    {
        private const string CLIENT_NAME = "PayFort";
        private const string SIGNATURE_FIELD = "signature";

        /// <summary>
        /// Command name that subclasses put in status-check requests.
        /// </summary>
        protected const string DEF_CHECK_STATUS_COMMAND = "CHECK_STATUS";

        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IoutgoingLogEntryService _outgoingLogEntryService;

        protected BasePayfortPaymentService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
            _outgoingLogEntryService = serviceProvider.GetOutgoingLogEntryService();
        }

        /// <summary>
        /// Only access code, merchant identifier and language are set; the caller fills in the
        /// command and the other fields before signing.
        /// </summary>
        protected T CreateBodyBase<T>(PayfortConfigDTO payfortConfig, string language) where T : PayFortQueryBase, new()
        {
            return new T
            {
                AccessCode = payfortConfig.AccessCode,
                MerchantIdentifier = payfortConfig.MerchantIdentifier,
                Language = language
            };
        }

        // Payfort signs a message as SHA-256 over the phrase, every non-empty field as name=value sorted by name, and the phrase again.
        protected string GetSignatureForHashing<T>(T request, string shaPhrase) where T : PayFortQueryBase
        {
            // Names come from the JSON form of the object, so they follow its serialized property
            // names; sorting is ordinal, and a signature already present is excluded. With phrase
            // P and fields language=en and access_code=A, the text is Paccess_code=Alanguage=enP.
            var fields = JObject.FromObject(request).Properties()
                .Where(p => p.Name != SIGNATURE_FIELD && p.Value.Type != JTokenType.Null && p.Value.ToString() != string.Empty)
                .OrderBy(p => p.Name, StringComparer.Ordinal)
                .Select(p => $"{p.Name}={p.Value}");
            return shaPhrase + string.Concat(fields) + shaPhrase;
        }

        /// <summary>
        /// Builds the same text from a received response so its hash can be compared with the
        /// signature Payfort sent.
        /// </summary>
        protected string GetPayfortSignature<T>(T response, string shaPhrase) where T : PayFortQueryBase
        {
            return GetSignatureForHashing(response, shaPhrase);
        }

        protected string GetHashedString(string text)
        {
            // SHA-256 over the UTF-8 bytes, written as 64 lowercase hex characters.
            return SHA256.HashData(Encoding.UTF8.GetBytes(text)).ToHexString().ToLowerInvariant();
        }

        protected async Task<TResponse> Post<TRequest, TResponse>(TRequest request, string path) where TResponse : class
        {
            // The named client must have a BaseAddress configured, since the path is relative and
            // the log entry combines the two.
            var client = _httpClientFactory.CreateClient(CLIENT_NAME);
            var body = JsonConvert.SerializeObject(request);
            _logger.LogTrace("Payfort request to {path}: {body}", path, body);
            var response = await client.PostAsync(path, new StringContent(body, Encoding.UTF8, "application/json"));
            var responseText = await response.Content.ReadAsStringAsync();
            // Every exchange is logged, successful or not, before the response is deserialized.
            await _outgoingLogEntryService.Add(new OutgoingLogEntry
            {
                RequestUrl = new Uri(client.BaseAddress, path).ToString(),
                Request = body,
                ThirdParty = "Payfort",
                Response = responseText
            });
            _logger.LogTrace("Payfort response: {response}", responseText);
            // A non-success status yields null rather than an exception, so callers must check for
            // null.
            return response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<TResponse>(responseText) : null;
        }
    }
}

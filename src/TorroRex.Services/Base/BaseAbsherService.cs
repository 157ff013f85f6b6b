/*
 * Sends HTTP requests through a named HttpClient and turns each response into a typed object. The
 * token path gets a form-encoded client_credentials body with Basic credentials built from
 * configuration. Every other path gets a JSON body and an optional Bearer token, and its response
 * text is treated as a compact JWT whose payload is decoded before camel-case deserialization.
 * When a transaction id is given and the uri matches the biometric-verification path for it,
 * ProcessResponce writes the reported status onto the passed AbsherTokenProcess and saves it
 * through the repository. DecodeJwtPayload and AddPadding serve only that decoding step.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using TorroRex.Common.Configuration;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Absher;
using TorroRex.Entities.API.Models.Prireno;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace TorroRex.Services.Base
{
    public class BaseAbsherService : BaseService
    {
        /// <summary>
        /// Name of the registered HttpClient; the registration needs a BaseAddress, since every
        /// request address is built with new Uri(BaseAddress, uri).
        /// </summary>
        private const string CLIENT_NAME = "Absher";
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ILogger<BaseDingService> _logger;
        private readonly IAbsherTokenProcessRepository _absherTokenProcessRepository;
        /// <summary>
        /// Alias for the inherited _config, read on each access; only the token request uses it,
        /// for the user name and password.
        /// </summary>
        private ConfigurationSettings bnm => _config;

        protected BaseAbsherService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
            _logger = serviceProvider.GetRequiredService<ILogger<BaseDingService>>();

            _absherTokenProcessRepository = serviceProvider.GetRequiredService<IAbsherTokenProcessRepository>();
        }

        /// <summary>
        /// R is the type the final body is deserialized into. An empty uri or a null body throws
        /// KSAException before any network call. The filter below lets exceptions of exactly type
        /// KSAException pass unlogged, while every other exception is logged and rethrown.
        /// </summary>
        public async Task<R> SendAsync<T, R>(HttpMethod httpMethod, string uri, string body, string accessToken = "", Dictionary<string, string> queryParams = null, string transactionId = "", AbsherTokenProcess absherTokenProcess = null) where T : class
        {
            if (string.IsNullOrEmpty(uri) || body == null)
            {
                throw new KSAException(KSAExceptionCode.PrireNo.InvalidRequestBodyWithNotFound);
            }

            try
            {
                var httpClient = _httpClientFactory.CreateClient(CLIENT_NAME);
                _logger.LogInformation("Serialized Request Body: {body}", body);

                HttpContent httpContent;
                // The comparison is ordinal and exact, so only this literal path gets the fixed
                // form body; the caller's body text is then ignored.
                if (!uri.Equals("/authorization/oauth2/token"))
                {
                    httpContent = new StringContent(body, Encoding.UTF8, "application/json");
                }
                else
                {
                    httpContent = new FormUrlEncodedContent(new Dictionary<string, string> { { "grant_type", "client_credentials" } });
                }

                // Query parameters are added only for GET. For example {"a":"x y"} gives "?a=x+y".
                // Every later path check compares against this extended uri.
                if (httpMethod == HttpMethod.Get && queryParams != null && queryParams.Any())
                {
                    var query = string.Join("&", queryParams.Select(kvp => $"{WebUtility.UrlEncode(kvp.Key)}={WebUtility.UrlEncode(kvp.Value)}"));
                    uri += "?" + query;
                }

                // A uri starting with '/' replaces any path part of BaseAddress, keeping only its
                // scheme and authority.
                var httpRequestMessage = new HttpRequestMessage(httpMethod, new Uri(httpClient.BaseAddress, uri))
                {
                    Content = httpContent
                };

                if (uri.Equals("/authorization/oauth2/token"))
                {
                    // Builds "user:password" as ASCII, where any non-ASCII character becomes '?',
                    // then Base64-encodes it for the Basic scheme.
                    var credentialsBytes = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{bnm.AbsherConfig.UserName}:{bnm.AbsherConfig.Password}"));
                    httpRequestMessage.Headers.Authorization = new AuthenticationHeaderValue("Basic", credentialsBytes);
                }
                else if (!string.IsNullOrEmpty(accessToken))
                {
                    httpRequestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                    // The JSON Accept header is added only in the Bearer branch, not for the token
                    // request or untokened calls.
                    httpRequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                }

                var response = await httpClient.SendAsync(httpRequestMessage);

                _logger.LogInformation("Response Status: {StatusCode}", response.StatusCode);
                // Only status 500 becomes a KSAException; other failures such as 401 still have
                // their body read, decoded and deserialized.
                if (response.StatusCode == HttpStatusCode.InternalServerError)
                {
                    throw new KSAException(KSAExceptionCode.General.UnexpectedError);
                }

                var responseString = await response.Content.ReadAsStringAsync();

                // The token response body is kept out of the log, while other response bodies are
                // logged in full before decoding.
                _logger.LogInformation("Response Body: {responseBody}", uri.Equals("/authorization/oauth2/token") ? "[redacted]" : responseString);

                var responseBody = responseString;
                if (!uri.Equals("/authorization/oauth2/token"))
                {
                    // If the text is not a three-part JWT, this returns an "Error decoding JWT"
                    // message instead of JSON. Deserializing that text then throws, and the catch
                    // below logs it.
                    responseBody = DecodeJwtPayload(responseString);
                }

                // The match needs the whole uri to equal this path with the id, either passed that
                // way or produced by a GET with queryParams {transactionId: id} whose encoding
                // leaves the id unchanged.
                if (!string.IsNullOrEmpty(transactionId) && uri.Equals($"/digital-card/v1/biometric-verification?transactionId={transactionId}"))
                {
                    // Passes the undecoded text as well, because that raw JWT is what gets stored
                    // as the token.
                    await ProcessResponce(absherTokenProcess, responseString, responseBody, transactionId);
                }

                return JsonConvert.DeserializeObject<R>(responseBody, new JsonSerializerSettings
                {
                    ContractResolver = new DefaultContractResolver
                    {
                        NamingStrategy = new CamelCaseNamingStrategy()
                    }
                });
            }
            catch (Exception ex) when (ex.GetType() != typeof(KSAException))
            {
                _logger.LogError(ex, "Unexpected error in service call: ");
                throw;
            }
        }

        /// <summary>
        /// Mutates the given entity in place, so absherTokenProcess must be non-null, then persists
        /// it with a single Update call.
        /// </summary>
        private async Task ProcessResponce(AbsherTokenProcess absherTokenProcess, string rawResponse, string responseBody, string transactionId)
        {
            var createAbshserInfoResponse = JsonConvert.DeserializeObject<CreateAbshserInfoResponse>(responseBody, new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver
                {
                    NamingStrategy = new CamelCaseNamingStrategy()
                }
            });

            var presentDate = DateTime.UtcNow;

            // The status is trimmed and lower-cased, so " Completed " matches. A null or empty
            // status becomes "" and does not match, which leaves the token and ModifiedDate
            // untouched.
            if ((!string.IsNullOrEmpty(createAbshserInfoResponse.VerificationStatus) ? createAbshserInfoResponse.VerificationStatus.Trim().ToLower() : "").Equals("COMPLETED".Trim().ToLower()))
            {
                absherTokenProcess.AbsherToken = rawResponse;
                absherTokenProcess.ModifiedDate = presentDate;
            }
            // The status text is mapped through enum descriptions; when the helper returns null,
            // Failed is stored. The raw text is always kept in RequestStatus.
            var verificationStatus = EnumHelper.GetEnumValueFromDescription<AbsherVerficationStatus>(createAbshserInfoResponse.VerificationStatus);
            absherTokenProcess.AbsherVerficationStatus = verificationStatus != null ? verificationStatus.Value : AbsherVerficationStatus.Failed;
            absherTokenProcess.RequestStatus = createAbshserInfoResponse.VerificationStatus;
            // Set on every check with the same timestamp that a completed check also writes to
            // ModifiedDate.
            absherTokenProcess.CheckStatusDate = presentDate;
            await _absherTokenProcessRepository.Update(absherTokenProcess);
        }

        /// <summary>
        /// Splits the JWT into three dot-separated parts and decodes the middle one from base64url
        /// to a UTF-8 string. Any exception, including the format check, is turned into a returned
        /// message rather than thrown.
        /// </summary>
        private string DecodeJwtPayload(string jwt)
        {
            try
            {
                var parts = jwt.Split('.');
                if (parts.Length != 3)
                {
                    throw new ArgumentException("Invalid JWT token format.");
                }

                // Maps the base64url characters '-' and '_' back to the standard '+' and '/' that
                // Convert.FromBase64String expects.
                var payloadBase64 = parts[1].Replace('-', '+').Replace('_', '/');
                var payloadBytes = Convert.FromBase64String(AddPadding(payloadBase64));
                return Encoding.UTF8.GetString(payloadBytes);
            }
            catch (Exception ex)
            {
                return $"Error decoding JWT: {ex.Message}";
            }
        }

        private string AddPadding(string base64)
        {
            // Base64 needs a length that is a multiple of 4. A length of 10 gives 4 - 2 = 2, so
            // "==" is added. A length of 12 gives 4, so nothing is added. A length of 9 gets
            // "===", which FromBase64String rejects, and the caller's catch handles it.
            int paddingLength = 4 - (base64.Length % 4);
            if (paddingLength < 4)
            {
                base64 += new string('=', paddingLength);
            }
            return base64;
        }
    }
}

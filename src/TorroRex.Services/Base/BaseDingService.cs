/*
 * Wraps calls to the Ding HTTP API for derived services. The five Get methods send GET requests
 * that differ only in the response type they deserialize, and Post sends a JSON body and
 * deserializes the reply into a type the caller chooses. Each call picks the production or
 * non-production named client and API key from General.IsDingProduction and builds its query
 * string with BuildQueryString. Failures become KSAException codes through ValidateResponseCode,
 * which throws on every input. ConvertResponseAsync is the shared parsing step for the GET
 * methods, and GenerateOperatorTCN builds a timestamped reference from the injected random
 * generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TorroRex.Common;
using TorroRex.Common.Configuration;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.DingModels;
using TorroRex.Entities.Database.Models.Ding;
using TorroRex.Services.Services.Contracts;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace TorroRex.Services.Base
{
    /// <summary>
    /// Derived services get these Ding helpers by inheritance; the configuration read through bnm
    /// comes from BaseService, which receives the same service provider.
    /// </summary>
    public abstract class BaseDingService : BaseService
    {
        public const int SUCCESS_CODE = 600;

        /// <summary>
        /// Names of HttpClient configurations passed to IHttpClientFactory.CreateClient; every
        /// request uses CLIENT_NAME_Prod when General.IsDingProduction is true and CLIENT_NAME
        /// otherwise, paired with the matching Api_key.
        /// </summary>
        private const string CLIENT_NAME = "Ding";
        private const string CLIENT_NAME_Prod = "DingProduction";

        /// <summary>
        /// Error code strings compared exactly and case-sensitively against the first error code
        /// Ding returns; ValidateResponseCode shows which KSAException each becomes.
        /// </summary>
        private const string INVALID_MOBILE_NUMBER = "AccountNumberInvalid";
        private const string REQUEST_INVALID = "RequestInvalid";
        private const string IN_SUFFICIENT_BALANCE = "InsufficientBalance";
        private const string OPERATOR_ERROR = "ProviderError";
        private const string PARAMETER_OUT_OFRANGE = "ParameterOutOfRange";


        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IRandomGeneratorService _rng;
        private readonly ILogger<BaseDingService> _logger;
        /// <summary>
        /// Shorthand for the inherited _config, read at call time on every request rather than
        /// copied into a field here.
        /// </summary>
        private ConfigurationSettings bnm => _config;

        /// <summary>
        /// GetRequiredService throws InvalidOperationException if the client factory, random
        /// generator or logger is not registered, so a misconfigured container fails at
        /// construction.
        /// </summary>
        protected BaseDingService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
            _rng = serviceProvider.GetRequiredService<IRandomGeneratorService>();
            _logger = serviceProvider.GetRequiredService<ILogger<BaseDingService>>();
        }

        /// <summary>
        /// Fetches products with a GET request and returns them as DingProducts. The allProductsDto
        /// argument is overwritten by the deserialized response, and every failure path throws, so
        /// the value passed in is never returned as given. A KSAException escapes unlogged; any
        /// other exception is logged and rethrown.
        /// </summary>
        public async Task<DingProducts> GetDingProducts<T, R>(string uri, Dictionary<string, string> parameters, DingProducts allProductsDto) where T : Dictionary<string, string>
        {
            // Checked before any client is created so an empty path fails fast with
            // Invalid_Uri_Exception instead of requesting the bare base address.
            if (string.IsNullOrEmpty(uri))
                throw new KSAException(KSAExceptionCode.Ding.Invalid_Uri_Exception);

            try
            {
                var client = _httpClientFactory.CreateClient(bnm.General.IsDingProduction ? CLIENT_NAME_Prod : CLIENT_NAME);
                // CreateClient returns a new HttpClient on each call, so adding api_key to
                // DefaultRequestHeaders here does not pile up duplicate headers across requests.
                client.DefaultRequestHeaders.Add("api_key", bnm.General.IsDingProduction ? bnm.DingProduction.Api_key : bnm.Ding.Api_key);

                var queryString = BuildQueryString(parameters);

                // With null or empty parameters uri stays as given; otherwise, e.g. "products"
                // with {"key": "v 1"}, it becomes "products?key=v%201".
                uri = string.IsNullOrEmpty(queryString) ? uri : $"{uri}?{queryString}";

                _logger.LogTrace("request url : {url}", JsonSerializer.Serialize(uri));

                // The path is resolved against the named client's BaseAddress by standard URI
                // rules: a base ending in /api/ plus "products" gives /api/products, while a path
                // starting with / replaces the base's whole path.
                var requestMessage = new HttpRequestMessage(System.Net.Http.HttpMethod.Get, new Uri(client.BaseAddress, uri));

                // Set response from the service 
                var response = await client.SendAsync(requestMessage);


                // Only a 500 status is turned into Connection_Exception up front; other
                // non-success statuses fall through and are judged by what their body deserializes
                // into.
                if (response.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                    throw new KSAException(KSAExceptionCode.Ding.Connection_Exception);


                // The catch below always ends in an exception, so the ErrorCodes check after it
                // only ever sees a successfully converted response.
                var convertedResponse = new DingProducts();
                try
                {
                    // On success the caller's allProductsDto is replaced by this object, which is
                    // what the method returns.
                    convertedResponse = await ConvertResponseAsync<T, DingProducts>(response);
                    allProductsDto = convertedResponse;
                    var headers = response.Headers;
                    _logger.LogInformation("Deserialized Ding service response: {resp}", JsonSerializer.Serialize(convertedResponse));
                }
                catch (Exception e)
                {

                    // Runs when ConvertResponseAsync throws: the body is reparsed as
                    // ErrorDingResponse and its first error code is mapped. ValidateResponseCode
                    // throws for every code, unrecognised ones as Unknown_Error, so control never
                    // leaves this catch normally.
                    var responseJson = await response.Content.ReadAsStringAsync();
                    var error = JsonSerializer.Deserialize<ErrorDingResponse>(responseJson);
                    _logger.LogError("Error on Deserialized Ding service response", e.Message);

                    var errorcode = error.Errors[0].Code;
                    ValidateResponseCode(errorcode.ToString());
                }



                //check if Ding response returned any error codes for ERROR DESCRIPTION and ERROR CODE in API Documenataion
                if (((BaseResponse)convertedResponse).ErrorCodes.Count > 0)
                    ValidateResponseCode(((BaseResponse)convertedResponse).ErrorCodes[0].Code);

                // Reached only when conversion succeeded and the response listed no error codes.
                return allProductsDto;
            }
            catch (Exception e) when (e.GetType() != typeof(KSAException))
            {
                // The filter compares exact runtime types, so a plain KSAException from above
                // skips this log while any other exception, including a subclass of KSAException,
                // is logged here; throw; keeps the original stack trace.
                _logger.LogError(e, "Unexpected error in Base Ding service: ");
                throw;
            }
        }


        /// <summary>
        /// Same pipeline as GetDingProducts, deserializing into LookupResponse; lookupDto is
        /// replaced on success and returned, and an unparseable body or a non-empty ErrorCodes list
        /// ends in a KSAException.
        /// </summary>
        public async Task<LookupResponse> GetLookup<T, R>(string uri, Dictionary<string, string> parameters, LookupResponse lookupDto) where T : Dictionary<string, string>
        {
            if (string.IsNullOrEmpty(uri))
                throw new KSAException(KSAExceptionCode.Ding.Invalid_Uri_Exception);

            try
            {
                var client = _httpClientFactory.CreateClient(bnm.General.IsDingProduction ? CLIENT_NAME_Prod : CLIENT_NAME);
                client.DefaultRequestHeaders.Add("api_key", bnm.General.IsDingProduction ? bnm.DingProduction.Api_key : bnm.Ding.Api_key);


                var queryString = BuildQueryString(parameters);

                uri = string.IsNullOrEmpty(queryString) ? uri : $"{uri}?{queryString}";

                _logger.LogTrace("request url : {url}", JsonSerializer.Serialize(uri));

                var requestMessage = new HttpRequestMessage(System.Net.Http.HttpMethod.Get, new Uri(client.BaseAddress, uri));

                // Set response from the service 
                var response = await client.SendAsync(requestMessage);


                if (response.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                    throw new KSAException(KSAExceptionCode.Ding.Connection_Exception);


                var convertedResponse = new LookupResponse();
                try
                {
                    convertedResponse = await ConvertResponseAsync<T, LookupResponse>(response);
                    lookupDto = convertedResponse;
                    var headers = response.Headers;
                    _logger.LogInformation("Deserialized Ding service response: {resp}", JsonSerializer.Serialize(convertedResponse));
                }
                catch (Exception e)
                {

                    var responseJson = await response.Content.ReadAsStringAsync();
                    var error = JsonSerializer.Deserialize<ErrorDingResponse>(responseJson);
                    _logger.LogError("Error on Deserialized Ding service response", e.Message);

                    var errorcode = error.Errors[0].Code;
                    ValidateResponseCode(errorcode.ToString());


                }

                //check if Ding response returned any error codes for ERROR DESCRIPTION and ERROR CODE in API Documenataion
                if (((BaseResponse)convertedResponse).ErrorCodes.Count > 0)
                    ValidateResponseCode(((BaseResponse)convertedResponse).ErrorCodes[0].Code);

                return lookupDto;
            }
            catch (Exception e) when (e.GetType() != typeof(KSAException))
            {
                _logger.LogError(e, "Unexpected error in Base Ding service: ");
                throw;
            }
        }




        /// <summary>
        /// Regions variant of the shared GET pipeline; countryDto receives and returns the
        /// deserialized RegionResponse.
        /// </summary>
        public async Task<RegionResponse> GetRegions<T, R>(string uri, Dictionary<string, string> parameters, RegionResponse countryDto) where T : Dictionary<string, string>
        {
            if (string.IsNullOrEmpty(uri))
                throw new KSAException(KSAExceptionCode.Ding.Invalid_Uri_Exception);

            try
            {
                var client = _httpClientFactory.CreateClient(bnm.General.IsDingProduction ? CLIENT_NAME_Prod : CLIENT_NAME);
                client.DefaultRequestHeaders.Add("api_key", bnm.General.IsDingProduction ? bnm.DingProduction.Api_key : bnm.Ding.Api_key);


                var queryString = BuildQueryString(parameters);

                uri = string.IsNullOrEmpty(queryString) ? uri : $"{uri}?{queryString}";

                _logger.LogTrace("request url : {url}", JsonSerializer.Serialize(uri));

                var requestMessage = new HttpRequestMessage(System.Net.Http.HttpMethod.Get, new Uri(client.BaseAddress, uri));

                // Set response from the service 
                var response = await client.SendAsync(requestMessage);


                // As in the other GET methods, a 500 is mapped before any parsing, so its body is
                // never inspected for error codes.
                if (response.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                    throw new KSAException(KSAExceptionCode.Ding.Connection_Exception);


                var convertedResponse = new RegionResponse();
                try
                {

                    convertedResponse = await ConvertResponseAsync<T, RegionResponse>(response);
                    countryDto = convertedResponse;
                    var headers = response.Headers;
                    _logger.LogInformation("Deserialized Ding service response: {resp}", JsonSerializer.Serialize(convertedResponse));
                }
                catch (Exception e)
                {

                    var responseJson = await response.Content.ReadAsStringAsync();
                    var error = JsonSerializer.Deserialize<ErrorDingResponse>(responseJson);
                    _logger.LogError("Error on Deserialized Ding service response", e.Message);

                    var errorcode = error.Errors[0].Code;
                    ValidateResponseCode(errorcode.ToString());


                }


                //check if Ding response returned any error codes for ERROR DESCRIPTION and ERROR CODE in API Documenataion
                if (((BaseResponse)convertedResponse).ErrorCodes.Count > 0)
                    ValidateResponseCode(((BaseResponse)convertedResponse).ErrorCodes[0].Code);

                return countryDto;
            }
            catch (Exception e) when (e.GetType() != typeof(KSAException))
            {
                _logger.LogError(e, "Unexpected error in Base Ding service: ");
                throw;
            }
        }

        /// <summary>
        /// Providers variant of the shared GET pipeline, returning the deserialized ProvidersRsp
        /// through allProviderDto.
        /// </summary>
        public async Task<ProvidersRsp> GetDingProviders<T, R>(string uri, Dictionary<string, string> parameters, ProvidersRsp allProviderDto) where T : Dictionary<string, string>
        {
            if (string.IsNullOrEmpty(uri))
                throw new KSAException(KSAExceptionCode.Ding.Invalid_Uri_Exception);

            try
            {
                var client = _httpClientFactory.CreateClient(bnm.General.IsDingProduction ? CLIENT_NAME_Prod : CLIENT_NAME);
                client.DefaultRequestHeaders.Add("api_key", bnm.General.IsDingProduction ? bnm.DingProduction.Api_key : bnm.Ding.Api_key);

                var queryString = BuildQueryString(parameters);

                uri = string.IsNullOrEmpty(queryString) ? uri : $"{uri}?{queryString}";

                _logger.LogTrace("request url : {url}", JsonSerializer.Serialize(uri));

                var requestMessage = new HttpRequestMessage(System.Net.Http.HttpMethod.Get, new Uri(client.BaseAddress, uri));

                // Set response from the service 
                var response = await client.SendAsync(requestMessage);


                if (response.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                    throw new KSAException(KSAExceptionCode.Ding.Connection_Exception);


                var convertedResponse = new ProvidersRsp();
                try
                {
                    convertedResponse = await ConvertResponseAsync<T, ProvidersRsp>(response);
                    allProviderDto = convertedResponse;
                    var headers = response.Headers;
                    _logger.LogInformation("Deserialized Ding service response: {resp}", JsonSerializer.Serialize(convertedResponse));
                }
                catch (Exception e)
                {

                    var responseJson = await response.Content.ReadAsStringAsync();
                    var error = JsonSerializer.Deserialize<ErrorDingResponse>(responseJson);
                    _logger.LogError("Error on Deserialized Ding service response", e.Message);

                    var errorcode = error.Errors[0].Code;
                    ValidateResponseCode(errorcode.ToString());
                }



                //check if Ding response returned any error codes for ERROR DESCRIPTION and ERROR CODE in API Documenataion
                if (((BaseResponse)convertedResponse).ErrorCodes.Count > 0)
                    ValidateResponseCode(((BaseResponse)convertedResponse).ErrorCodes[0].Code);

                return allProviderDto;
            }
            catch (Exception e) when (e.GetType() != typeof(KSAException))
            {
                _logger.LogError(e, "Unexpected error in Base Ding service: ");
                throw;
            }
        }

        /// <summary>
        /// Product-description variant; its countryDto parameter carries a
        /// ProductDescriptionsResponse.
        /// </summary>
        public async Task<ProductDescriptionsResponse> GetProductDescriptions<T, R>(string uri, Dictionary<string, string> parameters, ProductDescriptionsResponse countryDto) where T : Dictionary<string, string>
        {
            if (string.IsNullOrEmpty(uri))
                throw new KSAException(KSAExceptionCode.Ding.Invalid_Uri_Exception);

            try
            {
                var client = _httpClientFactory.CreateClient(bnm.General.IsDingProduction ? CLIENT_NAME_Prod : CLIENT_NAME);
                client.DefaultRequestHeaders.Add("api_key", bnm.General.IsDingProduction ? bnm.DingProduction.Api_key : bnm.Ding.Api_key);


                var queryString = BuildQueryString(parameters);

                uri = string.IsNullOrEmpty(queryString) ? uri : $"{uri}?{queryString}";

                _logger.LogTrace("request url : {url}", JsonSerializer.Serialize(uri));

                var requestMessage = new HttpRequestMessage(System.Net.Http.HttpMethod.Get, new Uri(client.BaseAddress, uri));

                // Set response from the service 
                var response = await client.SendAsync(requestMessage);


                if (response.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                    throw new KSAException(KSAExceptionCode.Ding.Connection_Exception);


                var convertedResponse = new ProductDescriptionsResponse();
                try
                {
                    convertedResponse = await ConvertResponseAsync<T, ProductDescriptionsResponse>(response);
                    countryDto = convertedResponse;
                    var headers = response.Headers;
                    _logger.LogInformation("Deserialized Ding service response: {resp}", JsonSerializer.Serialize(convertedResponse));
                }
                catch (Exception e)
                {

                    var responseJson = await response.Content.ReadAsStringAsync();
                    var error = JsonSerializer.Deserialize<ErrorDingResponse>(responseJson);
                    _logger.LogError("Error on Deserialized Ding service response", e.Message);

                    var errorcode = error.Errors[0].Code;
                    ValidateResponseCode(errorcode.ToString());


                }


                //check if Ding response returned any error codes for ERROR DESCRIPTION and ERROR CODE in API Documenataion
                if (((BaseResponse)convertedResponse).ErrorCodes.Count > 0)
                    ValidateResponseCode(((BaseResponse)convertedResponse).ErrorCodes[0].Code);

                return countryDto;
            }
            catch (Exception e) when (e.GetType() != typeof(KSAException))
            {
                _logger.LogError(e, "Unexpected error in Base Ding service: ");
                throw;
            }
        }

        /// <summary>
        /// POSTs body as JSON and deserializes a successful reply into R. Unlike the GET methods, a
        /// null body is rejected with Invalid_Request_Exception, the payload is serialized with
        /// Newtonsoft.Json, and statuses of 400 and above are handled explicitly rather than
        /// through a failed parse.
        /// </summary>
        public async Task<R> Post<T, R>(string uri, T body) where T : class where R : class
        {
            if (string.IsNullOrEmpty(uri))
                throw new KSAException(KSAExceptionCode.Ding.Invalid_Uri_Exception);

            if (body == null)
                throw new KSAException(KSAExceptionCode.Ding.Invalid_Request_Exception);

            try
            {
                var client = _httpClientFactory.CreateClient(bnm.General.IsDingProduction ? CLIENT_NAME_Prod : CLIENT_NAME);
                client.DefaultRequestHeaders.Add("api_key", bnm.General.IsDingProduction ? bnm.DingProduction.Api_key : bnm.Ding.Api_key);

                // These Trace entries use System.Text.Json, not the Newtonsoft serializer that
                // builds the payload, and appear only when trace logging is enabled.
                _logger.LogTrace("Ding service request body: {body}", JsonSerializer.Serialize(body));
                _logger.LogTrace("request url : {url}", JsonSerializer.Serialize(uri));

                // serializing the Request
                var data = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");


                // Get response from the service 
                using var response = await client.PostAsync(client.BaseAddress + uri, data);

                //check if Ding response returned any error codes for ERROR DESCRIPTION and ERROR CODE in API Documenataion

                var TransObject = JsonConvert.DeserializeObject<TransactionResponse>(response.Content.ReadAsStringAsync().Result);

                // Checked after the body has already been parsed into TransactionResponse; a 500
                // still maps to Connection_Exception whatever that parse produced.
                if (response.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                    throw new KSAException(KSAExceptionCode.Ding.Connection_Exception);
                // For any other status of 400 or more, e.g. a 400 whose first error code is
                // "InsufficientBalance", ValidateResponseCode throws Insufficient_Balance; with no
                // error codes, or a body that parsed to null, Unknown_Error is thrown.
                var ErrorCode = (int)response.StatusCode;
                if (ErrorCode >= 400)
                {
                    _logger.LogError("Error on Ding service response");
                    var errorCodes = ((BaseResponse)TransObject)?.ErrorCodes;
                    if (errorCodes != null && errorCodes.Count > 0)
                        ValidateResponseCode(errorCodes[0].Code.ToString());
                    throw new KSAException(KSAExceptionCode.Ding.Unknown_Error);
                }

                // The content is read a second time; PostAsync buffers the response body by
                // default, so this returns the same text parsed into TransObject above.
                var responseDeserialized = await response.Content.ReadAsStringAsync();


                _logger.LogInformation("Deserialized Ding service response: {resp}", JsonSerializer.Serialize(responseDeserialized));
                // R is mapped with Newtonsoft.Json conventions and attributes, not
                // System.Text.Json ones.
                return JsonConvert.DeserializeObject<R>(responseDeserialized);
            }
            catch (Exception e) when (e.GetType() != typeof(KSAException))
            {
                _logger.LogError(e, "Unexpected error in Base Ding service: ");
                throw;
            }
        }

        /// <summary>
        /// Deserializes the body into R with System.Text.Json under default, case-sensitive
        /// options, then drains the rest of the stream, logging rather than throwing if that read
        /// fails. An exception from DeserializeAsync itself propagates, which sends the GET methods
        /// into their error-body fallback. Being virtual, derived services can replace this parsing
        /// step.
        /// </summary>
        public virtual async Task<R> ConvertResponseAsync<T, R>(HttpResponseMessage message) where T : class
        {
            using (var contentStream = await message.Content.ReadAsStreamAsync())
            {
                var deserialized = await JsonSerializer.DeserializeAsync<R>(contentStream);
                // Disposing the StreamReader also closes contentStream, since it is created
                // without leaveOpen.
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

                    // Returned whether or not the drain succeeded; the value comes only from
                    // DeserializeAsync.
                    return deserialized;
                }
            }
        }


        /// <summary>
        /// Builds "USM_" plus the UTC time to the second as 14 digits plus a zero-padded random
        /// suffix; a random value of 7 ends the string in "007", and any value below 1000 gives 21
        /// characters in total.
        /// </summary>
        public async Task<string> GenerateOperatorTCN()
        {
            var dateTimeString = DateTime.UtcNow.ToString("yyyyMMddHHmmss");

            var randomNo = await _rng.Range(1, 999);
            return "USM_" + dateTimeString + randomNo.ToString("000");

        }

        /// <summary>
        /// Throws on every path, the default included, so callers can rely on it never returning.
        /// AccountNumberInvalid and RequestInvalid both become Invalid_Request_Exception, and a
        /// null or unlisted code becomes Unknown_Error.
        /// </summary>
        private static void ValidateResponseCode(string ErrorCode)
        {
            switch (ErrorCode)
            {
                case INVALID_MOBILE_NUMBER:
                    throw new KSAException(KSAExceptionCode.Ding.Invalid_Request_Exception);
                case REQUEST_INVALID:
                    throw new KSAException(KSAExceptionCode.Ding.Invalid_Request_Exception);
                case IN_SUFFICIENT_BALANCE:
                    throw new KSAException(KSAExceptionCode.Ding.Insufficient_Balance);
                case PARAMETER_OUT_OFRANGE:
                    throw new KSAException(KSAExceptionCode.Ding.Out_OF_Range_Amount);
                case OPERATOR_ERROR:
                    throw new KSAException(KSAExceptionCode.Ding.Operator_Error);
                default:
                    throw new KSAException(KSAExceptionCode.Ding.Unknown_Error);
            }

        }


        /// <summary>
        /// Joins pairs as key=value separated by &amp;, escaping both sides with
        /// Uri.EscapeDataString in the dictionary's enumeration order; null or empty input returns
        /// null. {"a": "x y", "b": "1&amp;2"} gives "a=x%20y&amp;b=1%262", and a null value makes
        /// EscapeDataString throw ArgumentNullException.
        /// </summary>
        private static string BuildQueryString(Dictionary<string, string> parameters)
        {
            if (parameters == null || parameters.Count == 0)
                return null;

            var stringBuilder = new StringBuilder();
            for (var i = 0; i < parameters.Count; i++)
            {
                // The separator goes before every pair except the first, so there is never a
                // leading or trailing &.
                if (i > 0)
                {
                    stringBuilder.Append("&");
                }
                var pair = parameters.ElementAt(i);
                var key = Uri.EscapeDataString(pair.Key);
                var value = Uri.EscapeDataString(pair.Value);
                stringBuilder.Append($"{key}={value}");
            }
            return stringBuilder.ToString();
        }
    }
}

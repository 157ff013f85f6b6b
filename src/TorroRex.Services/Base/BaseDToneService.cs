	/*
	 * Wraps HTTP calls to the DTone API for derived services. Each public call checks its input,
	 * picks the production or non-production named HttpClient and the matching Basic token from
	 * configuration, sends the request and deserializes the JSON reply. Error replies are read as
	 * ErrorDToneResponse, and the first error code is mapped by ValidateResponseCode to a
	 * KSAException. Status 500 becomes its own KSAException before any body is read. An exception
	 * of exactly type KSAException passes straight to the caller; any other exception is logged
	 * and rethrown. GenerateOperatorTCN builds transaction identifiers from the UTC clock and the
	 * injected random generator.
	 */
	using Microsoft.Extensions.DependencyInjection;
	using Microsoft.Extensions.Logging;
	using TorroRex.Common.Configuration;
	using TorroRex.Common.Exceptions;
	using TorroRex.Entities.API.Models.DToneModels;
	using TorroRex.Entities.Database.Models.Dtone;
	using TorroRex.Services.Services.Contracts;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Net.Http;
	using System.Net.Http.Headers;
	using System.Text;
	using System.Text.Json;
	using System.Threading.Tasks;

	namespace TorroRex.Services.Base
	{
		public abstract class BaseDToneService : BaseService
	{

		#region Properties

		public const int SUCCESS_CODE = 600;
		private const string CLIENT_NAME = "DTone";
		private const string CLIENT_NAME_Prod="DToneProduction";

		/// <summary>
		/// DTone error codes are kept as strings because the numeric Errors[0].Code is converted
		/// with ToString before the switch in ValidateResponseCode. A code not listed here maps to
		/// the generic BaseDToneService exception.
		/// </summary>
		private const string INVALID_MOBILE_NUMBER = "1000400";
		private const string PRODUCT_NOT_AVAILABLE = "1003001";
		private const string INVALID_CREDIT_PARTY = "1005003";
		private const string TRANSACTION_NOT_FOUND = "1008004";
		private const string REPEATED_EXTERNAL_ID = "1007001";
		private const string TRANSACTION_ALREADY_CONFIRMED = "1007002";
			private const string OPERATOR_NOT_FOUND = "1005006";

		private readonly IHttpClientFactory _httpClientFactory;
		private readonly IRandomGeneratorService _rng;
		private readonly ILogger<BaseDToneService> _logger;
		/// <summary>
		/// Both properties return the base class's _config. The request methods read the production
		/// switch and both tokens through the private one.
		/// </summary>
		private ConfigurationSettings bnm => _config;
		protected ConfigurationSettings _appSettings => _config;

		#endregion Properties

		#region Construction
		/// <summary>
		/// The three dependencies are resolved once, from the provider the derived service passes
		/// up. GetRequiredService throws if any of them is not registered.
		/// </summary>
		protected BaseDToneService(IServiceProvider serviceProvider) : base(serviceProvider)
		{
			_httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
			_rng = serviceProvider.GetRequiredService<IRandomGeneratorService>();
			_logger = serviceProvider.GetRequiredService<ILogger<BaseDToneService>>();
		}

		#endregion Construction

		#region BaseDToneService - Methods

			/// <summary>
			/// Deserializes the response body as a list of Products into the caller's
			/// allProductsDto, then fills its paging counts from response headers. The same
			/// instance is changed and returned. R is unused, and T is only forwarded to
			/// ConvertResponseAsync.
			/// </summary>
			public async Task<DToneProducts> GetDToneProducts<T, R>(string uri, Dictionary<string, string> parameters, DToneProducts allProductsDto)
				where T : Dictionary<string, string>
			{
				if (string.IsNullOrEmpty(uri))
				{
					throw new KSAException(KSAExceptionCode.DTone.UriIsEmpty);
				}
				try
				{
					// IsDToneProduction selects both the named client and the token, so each
					// environment needs its client and its ApiToken configured together.
					var client = _httpClientFactory.CreateClient(bnm.General.IsDToneProduction?CLIENT_NAME_Prod: CLIENT_NAME);
					client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",bnm.General.IsDToneProduction? bnm.DToneProduction.ApiToken:bnm.DTone.ApiToken);

					// BuildQueryString throws BodyIsEmpty for null or empty parameters, so a
					// product lookup needs at least one parameter.
					string encodedParameter = BuildQueryString(parameters);

					uri = string.IsNullOrEmpty(encodedParameter) ? uri : uri + "?" + encodedParameter;
					_logger.LogTrace("request url : {url}", JsonSerializer.Serialize(uri));

					// A relative uri is resolved against the named client's BaseAddress; an
					// absolute uri replaces it.
					var request = new HttpRequestMessage(HttpMethod.Get, new Uri(client.BaseAddress, uri));

					HttpResponseMessage resultAwait = await client.SendAsync(request);

					// Only 500 gets a dedicated exception here. Any other failure status falls
					// through to conversion, and a failed conversion sends it into the error-body
					// path below.
					if (resultAwait.StatusCode == HttpStatusCode.InternalServerError)
					{
						throw new KSAException(KSAExceptionCode.DTone.InternalServerError);
					}

					List<Products> converted = new List<Products>();

					try
					{
						converted = await this.ConvertResponseAsync<T, List<Products>>(resultAwait);

						allProductsDto.Products = converted;

						var headers = resultAwait.Headers;
						// A missing header leaves its count at 0. A present header is parsed from
						// its first value with int.Parse, and a non-numeric value throws into the
						// catch below.
						allProductsDto.PagesCount =  headers.TryGetValues("X-Total-Pages", out var totalPages) ? int.Parse(totalPages.First()) : 0;
						allProductsDto.TotalItemsCount =  headers.TryGetValues("X-Total", out var total) ? int.Parse(total.First()) : 0;

						_logger.LogInformation("Deserialized Dtone service response: {resp}", JsonSerializer.Serialize(converted));
					}
					catch (Exception ex)
					{
						// ValidateResponseCode throws in every branch, so this block never
						// completes normally. The return below is reached only after a successful
						// conversion.
						string _errorResponse = await resultAwait.Content.ReadAsStringAsync();
						ErrorDToneResponse _errorDToneResponse = JsonSerializer.Deserialize<ErrorDToneResponse>(_errorResponse);

						_logger.LogError("Error on Deserialized DTone service response", ex.Message);

						// Only the first listed error decides the exception. For example, code
						// 1000400 becomes the string "1000400" and maps to InvalidMobileNumber.
						int errorCode = _errorDToneResponse.Errors[0].Code;

						ValidateResponseCode(errorCode.ToString());
					}

					return allProductsDto;
				}
				catch (Exception ex) when (ex.GetType() != typeof(KSAException))
				{
					// The filter compares exact types, so a KSAException raised above skips this
					// log and propagates unchanged. Any other exception, such as a JSON failure
					// while reading the error body, is logged with its stack and rethrown.
					_logger.LogError(ex, "Unexpected error in Base Dtone service: ");
					throw;
				}
			}

			/// <summary>
			/// Sends body as UTF-8 JSON in a POST. For any status of 400 or above, an
			/// HttpRequestException is thrown inside the inner try, so the same catch that handles
			/// conversion failures also reads the error body and maps its code.
			/// </summary>
			public async Task<R> PostAsync<T, R>(string uri, T body)
				where T : class
				where R : class
			{
				if (string.IsNullOrEmpty(uri))
				{
					throw new KSAException(KSAExceptionCode.DTone.UriIsEmpty);
				}
				if (body == null)
				{
					throw new KSAException(KSAExceptionCode.DTone.BodyIsEmpty);
				}
				try
				{
					var client = _httpClientFactory.CreateClient(bnm.General.IsDToneProduction?CLIENT_NAME_Prod:CLIENT_NAME);
					client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",bnm.General.IsDToneProduction?bnm.DToneProduction.ApiToken: bnm.DTone.ApiToken);

					_logger.LogTrace("Dtone service request body: {body}", JsonSerializer.Serialize(body));

					var bodyContentRequest = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
					var request = new HttpRequestMessage(HttpMethod.Post, new Uri(client.BaseAddress, uri)) { Content = bodyContentRequest };

					HttpResponseMessage resultAwait = await client.SendAsync(request);

					if (resultAwait.StatusCode == HttpStatusCode.InternalServerError)
					{
						throw new KSAException(KSAExceptionCode.DTone.InternalServerError);
					}
					R convertedResponse = default;

					try
					{
						if (resultAwait.StatusCode >= HttpStatusCode.BadRequest)
						{
							throw new HttpRequestException($"Dtone service responded with status {(int)resultAwait.StatusCode}");
						}

						convertedResponse= await this.ConvertResponseAsync<T, R>(resultAwait);

						_logger.LogInformation("Deserialized Dtone service response: {resp}", JsonSerializer.Serialize(convertedResponse));
					}
					catch (Exception ex)
					{
						string _errorResponse = await resultAwait.Content.ReadAsStringAsync();
						ErrorDToneResponse _errorDToneResponse = JsonSerializer.Deserialize<ErrorDToneResponse>(_errorResponse);

						_logger.LogError("Error on Deserialized Dtone service response", ex.Message);

						int errorCode = _errorDToneResponse.Errors[0].Code;

						ValidateResponseCode(errorCode.ToString());
					}

					return convertedResponse;
				}
				catch (Exception ex) when (ex.GetType() != typeof(KSAException))
				{
					_logger.LogError(ex, "Unexpected error in Base Dtone service: ");
					throw;
				}
			}

    /// <summary>
    /// Sends the same request as PostAsync, but handles statuses of 400 or above directly rather
    /// than through an exception. Because ValidateResponseCode always throws, conversion runs only
    /// for statuses below 400. A conversion failure here is not mapped; it reaches the outer catch,
    /// is logged and is rethrown.
    /// </summary>
    public async Task<R> Post<T, R>(string uri, T body)
      where T : class
      where R : class
    {
      if (string.IsNullOrEmpty(uri))
      {
        throw new KSAException(KSAExceptionCode.DTone.UriIsEmpty);
      }
      if (body == null)
      {
        throw new KSAException(KSAExceptionCode.DTone.BodyIsEmpty);
      }
      try
      {
        var client = _httpClientFactory.CreateClient(bnm.General.IsDToneProduction ? CLIENT_NAME_Prod : CLIENT_NAME);
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", bnm.General.IsDToneProduction ? bnm.DToneProduction.ApiToken : bnm.DTone.ApiToken);

        _logger.LogTrace("Dtone service request body: {body}", JsonSerializer.Serialize(body));

        var bodyContentRequest = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
        var request = new HttpRequestMessage(HttpMethod.Post, new Uri(client.BaseAddress, uri)) { Content = bodyContentRequest };

        HttpResponseMessage resultAwait = await client.SendAsync(request);

        if (resultAwait.StatusCode == HttpStatusCode.InternalServerError)
        {
          throw new KSAException(KSAExceptionCode.DTone.InternalServerError);
        }
        R convertedResponse = default;

        if (resultAwait.StatusCode >= HttpStatusCode.BadRequest)
        {
          string _errorResponse = await resultAwait.Content.ReadAsStringAsync();
          ErrorDToneResponse _errorDToneResponse = JsonSerializer.Deserialize<ErrorDToneResponse>(_errorResponse);

          _logger.LogError("Error on Dtone service response");

          int errorCode = _errorDToneResponse.Errors[0].Code;

          ValidateResponseCode(errorCode.ToString());
        }

        convertedResponse = await this.ConvertResponseAsync<T, R>(resultAwait);

        _logger.LogInformation("Deserialized Dtone service response: {resp}", JsonSerializer.Serialize(convertedResponse));


        return convertedResponse;
      }
      catch (Exception ex) when (ex.GetType() != typeof(KSAException))
      {
        _logger.LogError(ex, "Unexpected error in Base Dtone service: ");
        throw;
      }
    }

    /// <summary>
    /// POSTs with no body, so everything the endpoint needs must already be in uri. Status 500 and
    /// 401 each get their own exception before the generic error-body mapping.
    /// </summary>
    public async Task<R> PostWithParameter<R>(string uri)
				where R : class
			{
				if (string.IsNullOrEmpty(uri))
				{
					throw new KSAException(KSAExceptionCode.DTone.UriIsEmpty);
				}

				try
				{
					var client = _httpClientFactory.CreateClient(bnm.General.IsDToneProduction?CLIENT_NAME_Prod:CLIENT_NAME);
					client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", bnm.General.IsDToneProduction?bnm.DToneProduction.ApiToken : bnm.DTone.ApiToken);
					
					var request = new HttpRequestMessage(HttpMethod.Post, new Uri(client.BaseAddress, uri));

					HttpResponseMessage resultAwait = await client.SendAsync(request);

					if (resultAwait.StatusCode == HttpStatusCode.InternalServerError)
					{
						throw new KSAException(KSAExceptionCode.DTone.InternalServerError);
					}

					if (resultAwait.StatusCode == HttpStatusCode.Unauthorized)
					{
						throw new KSAException(KSAExceptionCode.DTone.Unauthorized);

					}
					R convertedResponse = default;

					if (resultAwait.StatusCode>=HttpStatusCode.BadRequest)
					{
						string _errorResponse = await resultAwait.Content.ReadAsStringAsync();
						ErrorDToneResponse _errorDToneResponse = JsonSerializer.Deserialize<ErrorDToneResponse>(_errorResponse);

						_logger.LogError("Error on Dtone service response");

						int errorCode = _errorDToneResponse.Errors[0].Code;

						ValidateResponseCode(errorCode.ToString());
					}

						// Reads a success body as a string and deserializes it directly, without
						// ConvertResponseAsync, so an override of that method does not affect this
						// call.
						convertedResponse = JsonSerializer.Deserialize<R>(await resultAwait.Content.ReadAsStringAsync());

						_logger.LogInformation("Deserialized Dtone service response: {resp}", JsonSerializer.Serialize(convertedResponse));

					return convertedResponse;
				}
				catch (Exception ex) when (ex.GetType() != typeof(KSAException))
				{
					_logger.LogError(ex, "Unexpected error in Base Dtone service: ");
					throw;
				}
			}

			/// <summary>
			/// Deserializes R straight from the content stream; T is not used in the body. The
			/// method is virtual so a derived service can replace the conversion used by
			/// GetDToneProducts, PostAsync and Post. An empty or non-JSON body makes
			/// DeserializeAsync throw JsonException, and each caller handles that differently.
			/// </summary>
			public virtual async Task<R> ConvertResponseAsync<T, R>(HttpResponseMessage message)
				where T : class
			{
				using (var contentStream = await message.Content.ReadAsStreamAsync())
				{
					var deserialized = await JsonSerializer.DeserializeAsync<R>(contentStream);

					// A failure while reading the rest of the stream is only logged. The value
					// already deserialized is returned regardless.
					using (var sr = new StreamReader(contentStream))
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
			/// Builds "USM_" followed by the UTC time as yyyyMMddHHmmss and a random number padded
			/// to at least three digits. For example, rnd 42 gives a suffix of "042" after the 14
			/// timestamp digits. Two calls in the same second can collide only if the generator
			/// returns the same number.
			/// </summary>
			public async Task<string> GenerateOperatorTCN()
			{
				string formatedDate = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
				int rnd = await _rng.Range(1, 999);
				var res = $"USM_{formatedDate}{rnd.ToString("000")}";
				return res;

			}
			#endregion BaseDToneService - Methods

			#region Private Methods

			/// <summary>
			/// Never returns, because every case, including default, throws a KSAException. The
			/// callers rely on this to stop after reading an error body.
			/// </summary>
			private static void ValidateResponseCode(string ErrorCode)
			{
				switch (ErrorCode)
				{
					case INVALID_MOBILE_NUMBER:
						{
							throw new KSAException(KSAExceptionCode.DTone.InvalidMobileNumber);
						}
					case PRODUCT_NOT_AVAILABLE:
						{
							throw new KSAException(KSAExceptionCode.DTone.ProductNotAvailable);
						}
					case INVALID_CREDIT_PARTY:
						{
							throw new KSAException(KSAExceptionCode.DTone.InvalidCreditParty);
						}
					case TRANSACTION_NOT_FOUND:
						{
							throw new KSAException(KSAExceptionCode.DTone.TransactionNotFound);
						}
					case REPEATED_EXTERNAL_ID:
						{
							throw new KSAException(KSAExceptionCode.DTone.RepeatedExternalID);
						}
					case TRANSACTION_ALREADY_CONFIRMED:
						{
							throw new KSAException(KSAExceptionCode.DTone.TransactionAlreadyConfirmed);
						}
					case OPERATOR_NOT_FOUND:
						{
							throw new KSAException(KSAExceptionCode.DTone.OperatorNotFound);
						}
					default:
						{
							throw new KSAException(KSAExceptionCode.DTone.BaseDToneService);
						}
				}
			}
			/// <summary>
			/// Joins escaped key=value pairs with "&amp;" in the dictionary's enumeration order.
			/// For example, {a: "1 2", b: "3"} gives "a=1%202&amp;b=3". Null or empty input throws
			/// BodyIsEmpty instead of returning an empty string.
			/// </summary>
			private static string BuildQueryString(Dictionary<string, string> parameters)
			{
				if (parameters == null || parameters.Count == 0)
				{
					throw new KSAException(KSAExceptionCode.DTone.BodyIsEmpty);
				}

				var stringBuilder = new StringBuilder();
				for (int i = 0; i < parameters.Count; i++)
				{
					if (i > 0)
					{
						stringBuilder.Append("&");
					}
					var parameterValue = parameters.ElementAt(i);
					var encodedKey = Uri.EscapeDataString(parameterValue.Key);
					// EscapeDataString throws ArgumentNullException for a null value, and the
					// caller's outer catch then logs and rethrows it.
					var encodedValue =Uri.EscapeDataString(parameterValue.Value);
					stringBuilder.Append($"{encodedKey}={encodedValue }");
					
				}
				return stringBuilder.ToString();
			}

			#endregion Private Methods
		}
}

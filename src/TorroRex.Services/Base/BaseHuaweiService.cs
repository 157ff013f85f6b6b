/*
 * Provides an abstract base for services that call a remote SOAP endpoint through a named HTTP
 * client, plus two JSON-request variants. A caller passes a message body containing a
 * [REQUESTHEADER] placeholder. A send method fills the placeholder with a generated header, wraps
 * the result in a SOAP envelope, posts it and parses the XML reply. It then stores an outgoing log
 * entry whose request text has the configured passwords masked. Typed replies are converted into
 * response objects, and the validating entry points turn a non-success return code into a
 * KSAException. The Blue and JSON-reply paths instead convert the XML reply to JSON text and read
 * its header through ExtractRspHeaderValues.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorroRex.Common.Configuration;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Helpers;
using TorroRex.Entities.Database;
using TorroRex.Entities.Database.Models.XMLResponses.Common;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Services.Services.Contracts;
using TorroRex.Shared.ConfigModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace TorroRex.Services.Base
{
	/// <summary>
	/// Subclasses supply the message bodies and endpoint paths. They can override the envelope and
	/// header builders, ConvertSoapToRest, ModifyHttpClient and ValidateReturnCode to change how
	/// requests are built or replies judged.
	/// </summary>
	public abstract class BaseHuaweiService : BaseService
	{
		/// <summary>
		/// Success value for the common response header. ValidateReturnCode and the IsFail flag
		/// compare against it as text, so a reply carrying "0" or "000" counts as a failure on
		/// these paths.
		/// </summary>
		public const string SUCCESS_CODE = "0000";
		/// <summary>
		/// Return codes are kept as strings because they are compared as text and some exceed the
		/// Int32 range: 49401024992 is larger than 2147483647. The switch in ValidateReturnCode
		/// repeats these values as literals instead of using the names, so editing a value here
		/// does not change which exception is thrown.
		/// </summary>
		public const string INSUFFICIENT_BALANCE = "1211000763";
		public const string CUSTOMER_DOES_NOT_EXIST = "1211000336";
		public const string NUMBER_DOES_NOT_ِACTIVATED = "1211000402";
		public const string INVALID_PIN = "20000002";
		public const string EXCEEDED_RECHARGE_NUMBER = "20000004";
		public const string VOUCHER_USED = "20000005";
		public const string STATUS_IN_CORRECT = "1231000149";
		/// <summary>
		/// Has the same value as UNIQUE_EXTERNAL_ORDERID. WRONG_DEPARTMENT and
		/// RESOURCE_DOES_NOT_BELONG_TO_THIS_DEPARTMENT also share a value. A switch on these names
		/// can therefore hold only one case for each pair.
		/// </summary>
		private const string ORDER_ID_ALREADY_EXISTS = "1211000764";
		private const string PENDING_ORDER = "1211000472";
		public const string CUSTOMER_PENDING = "1211000471";
		public const string SUBSCRIBER_DOES_NOT_EXIST = "1211000305";
		public const string OFFERING_ARE_EXCLUSIVE = "1221080072";
		public const string NUMBER_DOES_NOT_EXIST = "20000003";
		public const string WRONG_DEPARTMENT = "1231000181";
		public const string RESOURCE_SOLD = "1231000178";
		public const string ICCID_OR_IMSI_EMPTY = "1251046008";
		public const string CANNOT_DELETE_MANDATORY_ADDON = "1221000620";
		public const string UNIQUE_EXTERNAL_ORDERID = "1211000764";
		public const string SERVICE_UNAVAILABLE = "49401024992";
		public const string NO_OFFERING_RELATION = "1211000952";
		public const string NO_UPGRADE_OR_DOWNGRADE_RELATIONSHIP = "1211000995";
		private const string CERTIFICATE_REGISTERED_BEFORE = "1219080160";
		private const string SUBSCRIBER_STATUS_IS_BAR = "1211000163";
		private const string PLAN_NOT_RELEASED_WITH_CURRENT_CHANNEL = "1221080107";
		private const string RESOURCE_DOES_NOT_BELONG_TO_THIS_DEPARTMENT = "1231000181";
		private const string REQUEST_IS_REJECTED_BY_API_QUOTA_CONTROL = "49401021002";
		private const string ACCOUNT_IS_NOT_BELONGS_TO_CUSTOMER = "1211000273";
		private const string ServiceNumberDoesNotExist = "1211000533";
		private const string ResourceReserved = "1231000298";
		private const string IncorrectSubPaymentType = "1211000313";
		private const string SIMCardDoesNotExist = "1211000980";
		private const string NoDataModified = "1211000215";
		private const string PromoCodeDoesNotExist = "1211000270";
		private const string ClientHasPendingOffer = "1211008898";
		private const string AlreadySubscribed = "1221080076";
		private const string SubscriberNotExist = "1211000433";
		private const string NumberAlreadyExistInBlackList = "1211002059";
		private const string BlackListNameAlreadyExist = "1211002053";
		private const string NotSubscribedOffering = "1219081813";
		private const string NoNeedForPromissoryNote = "1211000726";
		private const string AlreadyExistInBlackList = "1211000470";
		private const string Subscribe20SAR_Monthly = "1221080068";
		private const string CountryCodeNotExist = "1211002062";
		private const string subscribeOnlyOne = "1211003482";

		/// <summary>
		/// Success value for replies whose header is a ResultHeader. ValidateCBSReturnCode and
		/// SendBluePostRequest compare against the literal "0" rather than this constant.
		/// </summary>
		public const string CBS_SUCCESS_CODE = "0";
		private const string PrimaryAndSuppOfferMismatch = "1221080082";
		private const string AccountUsingCustomerExceedsMaximum = "1210000002";
		private const string TheAgreementCannotBeEmpty = "1211000725";

		/// <summary>
		/// These codes appear as literals in the switches of ValidateReturnCode,
		/// ValidateCBSReturnCode and SendPostRequestWithJsonRsp. Each method maps only its own
		/// subset; any other code falls to that method's default exception.
		/// </summary>
		public const string RelationshipAlreadySet = "1211000012";
		public const string ExceedMaximumNumberOfSharingRelation = "118032454";
		public const string FNFNumberCanNotBeRepeated = "1212000101";
		public const string InavlidPaymentRelation = "1211992089";
		public const string TheNumberHasUnapidbill = "1211000474";
		public const string CustomerArrearAndHasOutstandingAMount = "1211000479";
		public const string SubscriberCannotDowngradeHasCommitment = "1219040001";
		public const string CustomerAndRefferalSubscriberAreSame = "1211004538";
		public const string InvalidMGMServiceNumber = "1211010005";

		/// <summary>
		/// Used to create a client named "Huawei" for each request. The client is disposed when
		/// that request finishes.
		/// </summary>
		protected readonly IHttpClientFactory _httpClientFactory;
		/// <summary>
		/// Not readonly, so a subclass can replace it. Supplies the TransactionId written into each
		/// standard and new-pool header.
		/// </summary>
		protected IRandomGeneratorService _randomGeneratorService;
		private readonly ILogger<BaseHuaweiService> _logger;
		protected readonly IPlanTagRepository _planTagRepository;
		/// <summary>
		/// Receives one entry for each request that gets a parsed reply, whether the call succeeded
		/// or failed.
		/// </summary>
		protected readonly IoutgoingLogEntryService _outgoingLogEntryService;
		/// <summary>
		/// These five properties all return the same inherited _config instance and differ only by
		/// name.
		/// </summary>
		protected ConfigurationSettings Configurations => _config;
		protected ConfigurationSettings _settings => _config;
		protected ConfigurationSettings _appSettings => _config;
		protected ConfigurationSettings Config => _config;
		protected ConfigurationSettings Settings => _config;
		protected ILogger Logger => _logger;
		protected IRandomGeneratorService RandomIdService => _randomGeneratorService;
		/// <summary>
		/// Exposes the cache held by the base class under another name.
		/// </summary>
		protected IMemoryCache _memoryCache => _cache;
		/// <summary>
		/// These are read from ConfigurationSettings.Current on every access, not from the injected
		/// _config. A change to the current settings object is therefore seen by the next request.
		/// </summary>
		protected static HuaweiSettings Huawei => ConfigurationSettings.Current.Huawei;
		protected static GeneralSettings General => ConfigurationSettings.Current.General;
		protected static DisabledServicesSettings DisabledServices => ConfigurationSettings.Current.DisabledServices;

		/// <summary>
		/// Resolves collaborators from the provider. GetRequiredService throws
		/// InvalidOperationException when a service is not registered, so a missing registration
		/// fails at construction rather than at the first call.
		/// </summary>
		public BaseHuaweiService(IServiceProvider serviceProvider, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, httpContextAccessor)
		{
			_randomGeneratorService = serviceProvider.GetRequiredService<IRandomGeneratorService>();
			_httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
			_logger = serviceProvider.GetRequiredService<ILogger<BaseHuaweiService>>();
			_planTagRepository = serviceProvider.GetRequiredService<IPlanTagRepository>();
			_outgoingLogEntryService = serviceProvider.GetOutgoingLogEntryService();
		}
		/// <summary>
		/// Resolves the same collaborators as the other constructor, and also hands the memory
		/// cache to the base class.
		/// </summary>
		public BaseHuaweiService(IServiceProvider serviceProvider, IMemoryCache memoryCache, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, memoryCache, httpContextAccessor)
		{
			_randomGeneratorService = serviceProvider.GetRequiredService<IRandomGeneratorService>();
			_httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
			_logger = serviceProvider.GetRequiredService<ILogger<BaseHuaweiService>>();
			_planTagRepository = serviceProvider.GetRequiredService<IPlanTagRepository>();
			_outgoingLogEntryService = serviceProvider.GetOutgoingLogEntryService();
		}

		/// <summary>
		/// Sends the request, then throws the mapped KSAException unless the header's ReturnCode is
		/// "0000". It returns only successful replies.
		/// </summary>
		public async Task<P> Post<T, P>(string urlPath, string xmlMessage, string timeType = "2", bool cdr = false,bool isNewPool = false, bool isRequestedFromQueryAvailableNumbers = false, bool isRequestedFromReserveMsisdn = false) where T : class where P : BaseResponseMessage
		{
			P response = await SendPostRequest<T, P>(urlPath, xmlMessage, timeType, cdr, isNewPool, isRequestedFromQueryAvailableNumbers);
			ValidateReturnCode(response);
			return response;
		}
		/// <summary>
		/// Validation reads the reply through a BaseResponseMessage cast. A result type that cast
		/// cannot reach has a null code and always gets the default exception.
		/// </summary>
		public async Task<P> PostFNF<T, P>(string urlPath, string xmlMessage, string timeType = "2", bool cdr = false,bool isNewPool = false, bool isRequestedFromQueryAvailableNumbers = false) where T : class where P : Entities.Database.Models.XMLResponses.Common.BaseFNFResponseMessage
		{
			P response = await SendPostRequest<T, P>(urlPath, xmlMessage, timeType, cdr, isNewPool, isRequestedFromQueryAvailableNumbers);
			ValidateReturnCode(response);
			return response;
		}
		/// <summary>
		/// Returns the reply whatever its return code, so the caller must inspect RspHeader itself.
		/// The query-numbers flag is not forwarded, so the OperatorId element is never added on
		/// this path.
		/// </summary>
		public async Task<P> PostWithoutValidation<T, P>(string urlPath, string xmlMessage, string timeType = "2", bool cdr = false, bool isNewPool = false) where T : class where P : BaseResponseMessage
		{
			return await SendPostRequest<T, P>(urlPath, xmlMessage, timeType, cdr, isNewPool);
		}

		/// <summary>
		/// Posts a JSON body but still expects an XML reply. The reply then goes through the same
		/// return-code validation as Post.
		/// </summary>
		public async Task<P> PostJson<T, P>(string urlPath, object data) where T : class where P : BaseResponseMessage
		{
			P response = await SendPostRequestJson<T, P>(urlPath, data);
			ValidateReturnCode(response);
			return response;
		}

		/// <summary>
		/// The default delegates to the XmlDocument extension method. Overriding this changes the
		/// mapping for every send method that returns a typed object.
		/// </summary>
		public virtual P ConvertSoapToRest<T, P>(XmlDocument xmlDoc) where T : class
		{
			return xmlDoc.ConvertSoapToRest<T, P>();
		}

		/// <summary>
		/// Inserts the message without escaping, so it must already be well-formed XML. The
		/// envelope declares only the soapenv prefix. The element that carries the header must
		/// declare the com or cbs prefix that the header uses, or the result is not well-formed.
		/// </summary>
		public virtual string ConstructEnvelopeBody(string xmlMessage)
		{
			return $"<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" >\n                <soapenv:Header/>\n                <soapenv:Body>\n                    {xmlMessage}\n                </soapenv:Body>\n            </soapenv:Envelope>";
		}

		/// <summary>
		/// Builds a fresh TransactionId on every call. ReqTime uses local time in yyyyMMddHHmmss
		/// form. If Version is null, the interpolation writes an empty element.
		/// </summary>
		protected virtual async Task<string> ConstructRequestHeader(string timeType, bool isRequestedFromQueryAvailableNumbers = false)
		{
			// OperatorId is added only when the caller asks for the number-pool query and the
			// environment is not preproduction. Otherwise an empty string leaves just a blank line
			// in the header.
			string operatorId = isRequestedFromQueryAvailableNumbers && !General.IsPreproduction() ? ("<com:OperatorId>" + Huawei.HuaweiQueryNumberPool + "</com:OperatorId>") : "";
			int? version = Huawei.Version;
			string randomId = await _randomGeneratorService.RandomId();
			return $"<com:ReqHeader>\n                        <com:Version>{version}</com:Version>\n                        <com:TransactionId>{randomId}</com:TransactionId>\n                        <com:Channel>{Huawei.Channel}</com:Channel>\n                        <com:PartnerId>{Huawei.PartnerId}</com:PartnerId>\n                        <com:ReqTime>{DateTime.Now.ToString("yyyyMMddHHmmss")}</com:ReqTime>\n                        <com:TimeFormat>\n                            <com:TimeType>{timeType}</com:TimeType>\n                        </com:TimeFormat>\n                        <com:AccessUser>{Huawei.AccessUser}</com:AccessUser>\n                        <com:AccessPassword>{Huawei.AccessPassword}</com:AccessPassword>\n                        {operatorId}\n                    </com:ReqHeader>";
		}

		/// <summary>
		/// Mixes two sources: Channel, AccessUser and OperatorId come from the new-pool settings,
		/// while Version, PartnerId and AccessPassword come from the main settings.
		/// </summary>
		protected virtual async Task<string> ConstructNewRequestHeader(string timeType)
		{
			int? version = Huawei.Version;
			string randomId = await _randomGeneratorService.RandomId();
			return $"<com:ReqHeader>\n                           <com:Version>{version}</com:Version>\n                            <com:TransactionId>{randomId}</com:TransactionId>\n                            <com:Channel>{HuaweiNewPool.Channel}</com:Channel>\n                            <com:PartnerId>{Huawei.PartnerId}</com:PartnerId>\n                            <com:ReqTime>{DateTime.Now.ToString("yyyyMMddHHmmss")}</com:ReqTime>\n                            <com:TimeFormat>\n                                <com:TimeType>{timeType}</com:TimeType>\n                            </com:TimeFormat>\n                            <com:AccessUser>{HuaweiNewPool.AccessUser}</com:AccessUser>\n                           <com:AccessPassword>{Huawei.AccessPassword}</com:AccessPassword>\n                           <com:OperatorId>{HuaweiNewPool.OperatorId}</com:OperatorId>\n                        </com:ReqHeader>";
		}
		/// <summary>
		/// Awaits nothing and carries no TransactionId. MessageSeq is the local time to the second,
		/// and the other fixed element values are sent exactly as written.
		/// </summary>
		protected virtual async Task<string> ConstructBlueRequestHeader(string timeType)
		{
			int? version = Huawei.Version;
			return $"<RequestHeader>\n                        <cbs:Version>{version}</cbs:Version>\n                        <cbs:MessageSeq>{DateTime.Now.ToString("yyyyMMddHHmmss")}</cbs:MessageSeq>\n                        <cbs:OwnershipInfo>\n                        <cbs:BEID>{Huawei.PartnerId}</cbs:BEID>\n                        </cbs:OwnershipInfo>\n                        <cbs:AccessSecurity>\n                        <cbs:LoginSystemCode>102</cbs:LoginSystemCode>\n                        <cbs:Password>{Huawei.BlueAccessPassword}</cbs:Password>\n                        </cbs:AccessSecurity>\n                        <cbs:AccessMode>3</cbs:AccessMode>\n                        <cbs:MsgLanguageCode>2002</cbs:MsgLanguageCode>\n                        <cbs:TimeFormat>\n                        <cbs:TimeType>{timeType}</cbs:TimeType>\n                        </cbs:TimeFormat>\n                    </RequestHeader>";
		}

		/// <summary>
		/// Replaces every occurrence of each configured password with asterisks, so that logs and
		/// stored requests do not carry them. Null or empty text comes back unchanged.
		/// </summary>
		private static string MaskSecrets(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}
			// Empty passwords are skipped because string.Replace throws ArgumentException when the
			// value to replace is empty.
			foreach (string secret in new[] { Convert.ToString(Huawei.AccessPassword), Convert.ToString(Huawei.BlueAccessPassword) })
			{
				if (!string.IsNullOrEmpty(secret))
				{
					text = text.Replace(secret, "******");
				}
			}
			return text;
		}

		/// <summary>
		/// Builds the envelope, posts it and parses the reply. It then logs the exchange and
		/// returns the converted object without judging the return code.
		/// </summary>
		protected async Task<P> SendPostRequest<T, P>(string urlPath, string xmlMessage, string timeType = "2", bool cdr = false, bool isNewPool = false, bool isRequestedFromQueryAvailableNumbers = false) where T : class where P : class
		{
			string xmlRequest = string.Empty;
			string requestHeader;
			// The new-pool header is used only when the caller asks for it and the setting enables
			// it. With isNewPool true and the setting off, the standard header is sent.
			if (isNewPool && HuaweiNewPool.UseNewPool)
			{
				string text = xmlMessage;
				requestHeader = await ConstructNewRequestHeader(timeType);
				// Replace substitutes every occurrence of the placeholder. A message without the
				// placeholder is sent with no header at all.
				xmlRequest = ConstructEnvelopeBody(text.Replace("[REQUESTHEADER]", requestHeader));
			}
			else
			{
				string text2 = xmlMessage;
				requestHeader = await ConstructRequestHeader(timeType, isRequestedFromQueryAvailableNumbers);
				xmlRequest = ConstructEnvelopeBody(text2.Replace("[REQUESTHEADER]", requestHeader));
			}
			// Header construction sits outside this try, so any error it raises propagates without
			// going through the filter below.
			try
			{
				// Only the logged copy is masked. The content actually posted still carries the
				// passwords the server needs.
				_logger.LogTrace("Huawei request: {request}", MaskSecrets(xmlRequest));
				using HttpClient httpClient = _httpClientFactory.CreateClient("Huawei");
				// Runs after the client is created and before anything is posted, so subclass
				// changes apply to this request only.
				ModifyHttpClient(httpClient);
				StringContent content = new StringContent(xmlRequest, Encoding.UTF8, "text/xml");
				string soapResponse = "";
				// When cdr is true, no HTTP call is made. A fixed envelope with ReturnCode "0000"
				// is parsed instead, so Post accepts it and the log entry gets IsFail false.
				if (cdr)
				{
					soapResponse = "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\">    <soapenv:Header/>    <soapenv:Body>       <prom:RedeemPromotionRspMsg xmlns:prom=\"http://www.huawei.com/bss/soaif/interface/PromotionService/\" xmlns:com=\"http://www.huawei.com/bss/soaif/interface/common/\">          <com:RspHeader>             <com:Version>1.0</com:Version>             <com:ReturnCode>0000</com:ReturnCode>             <com:ReturnMsg>success</com:ReturnMsg>             <com:RspTime>20231203142511</com:RspTime>          </com:RspHeader>          <prom:status>success</prom:status>       </prom:RedeemPromotionRspMsg>    </soapenv:Body> </soapenv:Envelope>";
				}
				else
				{
					using HttpResponseMessage response = await httpClient.PostAsync(urlPath, content);
					// The HTTP status is not checked. The body of any status reaches LoadXml.
					soapResponse = await response.Content.ReadAsStringAsync();
				}
				_logger.LogTrace("Huawei response: {soapResponse}", soapResponse);
				XmlDocument xmlDoc = new XmlDocument();
				// Throws XmlException on an empty or non-XML body. That exception has no
				// SocketException inner, so it passes through the filter below unchanged.
				xmlDoc.LoadXml(soapResponse);
				P restResponse = ConvertSoapToRest<T, P>(xmlDoc);
				// The cast yields null when P does not derive from BaseResponseMessage. The
				// failure check then treats the call as failed.
				BaseResponseMessage baseResponseMessage = restResponse as BaseResponseMessage;
				IoutgoingLogEntryService outgoingLogEntryService = _outgoingLogEntryService;
				OutgoingLogEntry outgoingLogEntry = new OutgoingLogEntry
				{
					RequestUrl = urlPath,
					Request = MaskSecrets(xmlRequest),
					ThirdParty = "Huawei",
					Response = soapResponse
				};
				// A lifted comparison: a null response or header gives null != "0000", which is
				// true, so IsFail is true and never null here.
				bool? isFail = baseResponseMessage?.RspHeader?.ReturnCode != SUCCESS_CODE;

				outgoingLogEntry.IsFail = isFail;
				// Records the path of the incoming request. It is null when there is no current
				// HTTP context, such as work done outside a request.
				outgoingLogEntry.EndPoint = _httpContextAccessor?.HttpContext?.Request?.Path.Value;
				// Awaited before returning. If storing the log entry fails, the caller receives
				// that exception instead of the reply.
				await outgoingLogEntryService.Add(outgoingLogEntry);
				return restResponse;
			}
			catch (Exception ex) when (ex.InnerException is SocketException)
			{
				// Only exceptions whose InnerException is a SocketException become this code, for
				// example an HttpRequestException from a refused connection. All other failures
				// propagate as they are.
				throw new KSAException(KSAExceptionCode.Huawei230003);
			}
		}

		/// <summary>
		/// Same flow as SendPostRequest, but the body is the JSON serialization of data and there
		/// is no header placeholder. The reply is still parsed as XML.
		/// </summary>
		protected async Task<P> SendPostRequestJson<T, P>(string urlPath, object data) where T : class where P : class
		{
			try
			{
				using HttpClient httpClient = _httpClientFactory.CreateClient("Huawei");
				ModifyHttpClient(httpClient);
				// Uses Newtonsoft's default settings, so property names and null handling follow
				// the data object's own attributes.
				string json = JsonConvert.SerializeObject(data);
				StringContent postContent = new StringContent(json, Encoding.UTF8, "application/json");
				_logger.LogTrace("post method with json request: {request}", json);
				using HttpResponseMessage response = await httpClient.PostAsync(urlPath, postContent);
				string soapResponse = await response.Content.ReadAsStringAsync();
				_logger.LogTrace("Huawei response: {soapResponse}", soapResponse);
				XmlDocument xmlDoc = new XmlDocument();
				// Throws XmlException if the endpoint answers JSON-posted requests with anything
				// other than XML.
				xmlDoc.LoadXml(soapResponse);
				P restResponse = ConvertSoapToRest<T, P>(xmlDoc);
				BaseResponseMessage baseResponseMessage = restResponse as BaseResponseMessage;
				IoutgoingLogEntryService outgoingLogEntryService = _outgoingLogEntryService;
				OutgoingLogEntry outgoingLogEntry = new OutgoingLogEntry
				{
					RequestUrl = urlPath,
					Request = json,
					ThirdParty = "Huawei",
					Response = soapResponse,
				};
				bool? isFail = baseResponseMessage?.RspHeader?.ReturnCode != SUCCESS_CODE;

				outgoingLogEntry.IsFail = isFail;
				outgoingLogEntry.EndPoint = _httpContextAccessor?.HttpContext?.Request?.Path.Value;
				await outgoingLogEntryService.Add(outgoingLogEntry);
				return restResponse;
			}
			catch (Exception ex) when (ex.InnerException is SocketException)
			{
				throw new KSAException(KSAExceptionCode.Huawei230003);
			}
		}

		/// <summary>
		/// JSON in and JSON out, with no return-code check. DeserializeObject throws
		/// JsonReaderException when the reply is not valid JSON, and that exception propagates.
		/// </summary>
		protected async Task<T> PostJsonReceiveJson<T>(string urlPath, object data) where T : class
		{

			try
			{
				using HttpClient httpClient = _httpClientFactory.CreateClient("Huawei");
				ModifyHttpClient(httpClient);
				string json = JsonConvert.SerializeObject(data);
				StringContent postContent = new StringContent(json, Encoding.UTF8, "application/json");

				_logger.LogTrace("PostJsonReceiveJson request: {request}", json);

				using HttpResponseMessage response = await httpClient.PostAsync(urlPath, postContent);
				string soapResponse = await response.Content.ReadAsStringAsync();
				_logger.LogTrace("PostJsonReceiveJson response: {response}", soapResponse);
				T result = JsonConvert.DeserializeObject<T>(soapResponse);

				// IsFail reflects only the HTTP status. A 200 reply carrying an error payload is
				// logged as not failed, and the entry uses a different ThirdParty label from the
				// SOAP paths.
				await _outgoingLogEntryService.Add(new OutgoingLogEntry
				{
					RequestUrl = urlPath,
					Request = json,
					ThirdParty = "SalesApp",
					Response = soapResponse,
					IsFail = !response.IsSuccessStatusCode,
					EndPoint = _httpContextAccessor?.HttpContext?.Request?.Path.Value
				});
				return result;
			}
			catch (Exception ex) when (ex.InnerException is SocketException)
			{
				throw new KSAException(KSAExceptionCode.Huawei230003);
			}
		}

		/// <summary>
		/// A hook for subclasses to set headers, timeouts or a base address. The base
		/// implementation does nothing.
		/// </summary>
		protected virtual void ModifyHttpClient(HttpClient httpClient)
		{
		}

		/// <summary>
		/// Every branch of the switch throws, so the method returns only when the code equals
		/// "0000". A null response, or one that is not a BaseResponseMessage, gives a null code and
		/// the default exception.
		/// </summary>
		protected virtual void ValidateReturnCode<P>(P response) where P : class
		{
			BaseResponseMessage responseBase = response as BaseResponseMessage;
			if (responseBase?.RspHeader?.ReturnCode != SUCCESS_CODE)
			{
				// Logs the raw header values before throwing, so the original code is recorded
				// even for codes that share the default exception.
				_logger.LogError("Unsuccessfull Huawei service response. Code: {code} Message: {message}", responseBase?.RspHeader?.ReturnMsg, responseBase?.RspHeader?.ReturnCode);
				// For example, "1211000763" becomes Huawei230014, while an unlisted code such as
				// "9999" falls to the default Huawei230010.
				switch (responseBase?.RspHeader?.ReturnCode)
				{
					case "1211000763":
						throw new KSAException(KSAExceptionCode.Huawei230014);
					case "1211000336":
						throw new KSAException(KSAExceptionCode.Huawei230015);
					case "1211000305":
						throw new KSAException(KSAExceptionCode.Huawei230018);
					case "1211000402":
						throw new KSAException(KSAExceptionCode.Huawei230016);
					case "20000003":
						throw new KSAException(KSAExceptionCode.Huawei230017);
					case "1221080072":
						throw new KSAException(KSAExceptionCode.Huawei823425);
					case "20000002":
						throw new KSAException(KSAExceptionCode.RechargeDenomination20000002);
					case "20000005":
						throw new KSAException(KSAExceptionCode.RechargeDenomination20000005);
					case "20000004":
						throw new KSAException(KSAExceptionCode.RechargeDenomination20000004);
					case "1231000149":
						throw new KSAException(KSAExceptionCode.Huawei230149);
					case "1251046008":
						throw new KSAException(KSAExceptionCode.Huawei823424);
					case "1231000178":
						throw new KSAException(KSAExceptionCode.Huawei820178);
					case "1221000620":
						throw new KSAException(KSAExceptionCode.Huawei230620);
					case "49401024992":
						throw new KSAException(KSAExceptionCode.Huawei824989);
					case "1211000952":
						throw new KSAException(KSAExceptionCode.Huawei1211000952);
					case "1211000995":
						throw new KSAException(KSAExceptionCode.Huawei1211000995);
					case "1211000764":
						throw new KSAException(KSAExceptionCode.Huawei230764);
					case "1211000472":
						throw new KSAException(KSAExceptionCode.Huawei230472);
					case "1211000163":
						throw new KSAException(KSAExceptionCode.Huawei1211000163);
					case "1219080160":
						throw new KSAException(KSAExceptionCode.Huawei1219080160);
					case "1221080107":
						throw new KSAException(KSAExceptionCode.Huawei1221080107);
					case "1231000181":
						throw new KSAException(KSAExceptionCode.Huawei1231000181);
					case "1211000471":
						throw new KSAException(KSAExceptionCode.Huawei230471);
					case "1211000273":
						throw new KSAException(KSAExceptionCode.Huawei1211000273);
					case "1231000298":
						throw new KSAException(KSAExceptionCode.Huawei1231000298);
					case "1211000533":
						throw new KSAException(KSAExceptionCode.Huawei1211000533);
					case "1211000313":
						throw new KSAException(KSAExceptionCode.Huawei1211000313);
					case "1211000980":
						throw new KSAException(KSAExceptionCode.Huawei1211000980);
					case "1211000215":
						throw new KSAException(KSAExceptionCode.Huawei1211000215);
					case "1211000270":
						throw new KSAException(KSAExceptionCode.Huawei1211000270);
					case "1211008898":
						throw new KSAException(KSAExceptionCode.Huawei1211008898);
					case "1221080076":
						throw new KSAException(KSAExceptionCode.Huawei1221080076);
					case "1211000433":
						throw new KSAException(KSAExceptionCode.Huawei1211000433);
					case "1211002059":
						throw new KSAException(KSAExceptionCode.Huawei1211002059);
					case "1211002053":
						throw new KSAException(KSAExceptionCode.Huawei1211002053);
					case "1219081813":
						throw new KSAException(KSAExceptionCode.Huawei1219081813);
					case "1211000726":
						throw new KSAException(KSAExceptionCode.Huawei1211000726);
					case "1211000470":
						throw new KSAException(KSAExceptionCode.Huawei1211000470);
					case "1221080068":
						throw new KSAException(KSAExceptionCode.Huawei1221080068);
					case "1211002062":
						throw new KSAException(KSAExceptionCode.Huawei1211002062);
					case "1211003482":
						throw new KSAException(KSAExceptionCode.Huawei1211003482);
					case "1221080082":
						throw new KSAException(KSAExceptionCode.Huawei1221080082);
					case "1210000002":
						throw new KSAException(KSAExceptionCode.Huawei1210000002);
					case "1211000725":
						throw new KSAException(KSAExceptionCode.Huawei1211000725);
					case "1211000012":
						throw new KSAException(KSAExceptionCode.Huawei1211000012);
					case "1211000474":
						throw new KSAException(KSAExceptionCode.Huawei1211000474);
					case "1211000479":
						throw new KSAException(KSAExceptionCode.Huawei1211000479);
					case "1219040001":
						throw new KSAException(KSAExceptionCode.Huawei1211000480);
					case "1211004538":
						throw new KSAException(KSAExceptionCode.Huawei1211004538);
					case "1211010005":
						throw new KSAException(KSAExceptionCode.Huawei1211010005);
					// Also covers the null code from a missing header or a failed cast.
					default:
						throw new KSAException(KSAExceptionCode.Huawei230010);
				}
			}
		}

		/// <summary>
		/// Validates the JSON text produced by SendBluePostRequest, where "0" means success.
		/// </summary>
		protected virtual void ValidateCBSReturnCode(string response)
		{
			// JObject.Parse throws JsonReaderException for text that is not JSON, so such input
			// fails here before any mapping.
			JObject json = JObject.Parse(response);
			// ExtractRspHeaderValues always returns both keys, so the indexers below do not throw
			// KeyNotFoundException. The values themselves can be null when the header lacks the
			// element.
			Dictionary<string, string> parsedData = ExtractRspHeaderValues(response);
			// A missing header yields an empty code, which is not "0" and so gets the default
			// exception.
			if (parsedData["ReturnCode"].ToString() != "0")
			{
				_logger.LogError("Unsuccessfull Huawei service response. Code: {code} Message: {message}", parsedData["ReturnMsg"].ToString(), parsedData["ReturnCode"].ToString());
				switch (parsedData["ReturnCode"].ToString())
				{
					case "1211000012":
						throw new KSAException(KSAExceptionCode.Huawei1211000012);
					case "118032454":
						throw new KSAException(KSAExceptionCode.Huawei118032454);
					default:
						throw new KSAException(KSAExceptionCode.Huawei230010);
				}
			}
		}

		/// <summary>
		/// Returns the whole reply as JSON text rather than a typed object. Its default timeType
		/// differs from the other entry points.
		/// </summary>
		public async Task<string> PostBlue<T, P>(string urlPath,string xmlMessage,string timeType = "1",bool cdr = false, bool isNewPool = false, bool isRequestedFromQueryAvailableNumbers = false) where T : class where P : Entities.Database.Models.XMLResponses.Common.BaseBCSResponseMessage
		{
			string response = await SendBluePostRequest<T, P>(urlPath, xmlMessage, timeType, cdr, isNewPool, isRequestedFromQueryAvailableNumbers);
			ValidateCBSReturnCode(response);
			return response;
		}

		/// <summary>
		/// Always uses the Blue header, then converts the XML reply to JSON text and reads its
		/// header to set IsFail.
		/// </summary>
		protected async Task<string> SendBluePostRequest<T, P>(string urlPath, string xmlMessage, string timeType = "2", bool cdr = false, bool isNewPool = false, bool isRequestedFromQueryAvailableNumbers = false) where T : class where P : class
		{
			string xmlRequest = string.Empty;
			string xmlMessage2 = xmlMessage;
			string requestHeader = await ConstructBlueRequestHeader(timeType);
			// As in SendPostRequest, a message without the placeholder is sent with no header.
			xmlRequest = ConstructEnvelopeBody(xmlMessage2.Replace("[REQUESTHEADER]", requestHeader));
			try
			{
				_logger.LogTrace("Huawei request: {request}", MaskSecrets(xmlRequest));
				using HttpClient httpClient = _httpClientFactory.CreateClient("Huawei");
				ModifyHttpClient(httpClient);
				StringContent content = new StringContent(xmlRequest, Encoding.UTF8, "text/xml");
				string soapResponse = "";
				if (cdr)
				{
					soapResponse = "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\">    <soapenv:Header/>    <soapenv:Body>       <prom:RedeemPromotionRspMsg xmlns:prom=\"http://www.huawei.com/bss/soaif/interface/PromotionService/\" xmlns:com=\"http://www.huawei.com/bss/soaif/interface/common/\">          <com:RspHeader>             <com:Version>1.0</com:Version>             <com:ReturnCode>0000</com:ReturnCode>             <com:ReturnMsg>success</com:ReturnMsg>             <com:RspTime>20231203142511</com:RspTime>          </com:RspHeader>          <prom:status>success</prom:status>       </prom:RedeemPromotionRspMsg>    </soapenv:Body> </soapenv:Envelope>";
				}
				else
				{
					using HttpResponseMessage response2 = await httpClient.PostAsync(urlPath, content);
					soapResponse = await response2.Content.ReadAsStringAsync();
				}
				_logger.LogTrace("Huawei response: {soapResponse}", soapResponse);
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(soapResponse);
				// SerializeXmlNode keeps prefixed element names such as "soapenv:Envelope" and
				// writes attributes as "@" keys. ExtractRspHeaderValues navigates exactly this
				// shape.
				string restResponse = JsonConvert.SerializeXmlNode(xmlDoc, Newtonsoft.Json.Formatting.Indented);
				Dictionary<string, string> result = ExtractRspHeaderValues(restResponse);
				IoutgoingLogEntryService outgoingLogEntryService = _outgoingLogEntryService;
				OutgoingLogEntry outgoingLogEntry = new OutgoingLogEntry
				{
					RequestUrl = urlPath,
					Request = MaskSecrets(xmlRequest),
					ThirdParty = "Huawei",
					Response = soapResponse
				};
				// Success here is "0". A null ReturnCode, from a header that lacks the code
				// element, would make ToString throw.
				bool? isFail = result["ReturnCode"].ToString() != "0";

				outgoingLogEntry.IsFail = isFail;
				outgoingLogEntry.EndPoint = _httpContextAccessor?.HttpContext?.Request?.Path.Value;
				await outgoingLogEntryService.Add(outgoingLogEntry);
				// Returns the JSON text unvalidated. PostBlue applies ValidateCBSReturnCode to it
				// afterwards.
				return restResponse;
			}
			catch (Exception ex) when (ex.InnerException is SocketException)
			{
				throw new KSAException(KSAExceptionCode.Huawei230003);
			}
		}

		/// <summary>
		/// Sends like SendPostRequest, but returns only the header's return code as a string. That
		/// string is "0000" on success; any other code throws a mapped exception.
		/// </summary>
		protected async Task<string> SendPostRequestWithJsonRsp<T, P>(string urlPath, string xmlMessage, string timeType = "2", bool cdr = false, bool isNewPool = false, bool isRequestedFromQueryAvailableNumbers = false)
		{
			string xmlRequest = string.Empty;
			string requestHeader;
			if (isNewPool && HuaweiNewPool.UseNewPool)
			{
				string text = xmlMessage;
				requestHeader = await ConstructNewRequestHeader(timeType);
				xmlRequest = ConstructEnvelopeBody(text.Replace("[REQUESTHEADER]", requestHeader));
			}
			else
			{
				string text2 = xmlMessage;
				requestHeader = await ConstructRequestHeader(timeType, isRequestedFromQueryAvailableNumbers);
				xmlRequest = ConstructEnvelopeBody(text2.Replace("[REQUESTHEADER]", requestHeader));
			}
			try
			{
				_logger.LogTrace("Huawei request: {request}", MaskSecrets(xmlRequest));
				using HttpClient httpClient = _httpClientFactory.CreateClient("Huawei");
				ModifyHttpClient(httpClient);
				StringContent content = new StringContent(xmlRequest, Encoding.UTF8, "text/xml");
				string soapResponse = "";
				if (cdr)
				{
					soapResponse = "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\">    <soapenv:Header/>    <soapenv:Body>       <prom:RedeemPromotionRspMsg xmlns:prom=\"http://www.huawei.com/bss/soaif/interface/PromotionService/\" xmlns:com=\"http://www.huawei.com/bss/soaif/interface/common/\">          <com:RspHeader>             <com:Version>1.0</com:Version>             <com:ReturnCode>0000</com:ReturnCode>             <com:ReturnMsg>success</com:ReturnMsg>             <com:RspTime>20231203142511</com:RspTime>          </com:RspHeader>          <prom:status>success</prom:status>       </prom:RedeemPromotionRspMsg>    </soapenv:Body> </soapenv:Envelope>";
				}
				else
				{
					using HttpResponseMessage response = await httpClient.PostAsync(urlPath, content);
					soapResponse = await response.Content.ReadAsStringAsync();
				}
				_logger.LogTrace("Huawei response: {soapResponse}", soapResponse);
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(soapResponse);
				// Converted to JSON so that ExtractRspHeaderValues can read either header form
				// without a typed response class.
				string restResponse = JsonConvert.SerializeXmlNode(xmlDoc, Newtonsoft.Json.Formatting.Indented);
				Dictionary<string, string> result = ExtractRspHeaderValues(restResponse);
				IoutgoingLogEntryService outgoingLogEntryService = _outgoingLogEntryService;
				OutgoingLogEntry outgoingLogEntry = new OutgoingLogEntry
				{
					RequestUrl = urlPath,
					Request = MaskSecrets(xmlRequest),
					ThirdParty = "Huawei",
					Response = soapResponse
				};
				// This path treats "0000" as success, unlike the Blue path's "0".
				bool? isFail = result["ReturnCode"].ToString() != "0000";

				outgoingLogEntry.IsFail = isFail;
				outgoingLogEntry.EndPoint = _httpContextAccessor?.HttpContext?.Request?.Path.Value;
				await outgoingLogEntryService.Add(outgoingLogEntry);
				// The log entry is already stored at this point, so failed calls are recorded
				// before the exception is thrown.
				if (result["ReturnCode"].ToString() != "0000")
				{
					_logger.LogError("Unsuccessfull Huawei service response. Code: {code} Message: {message}", result["ReturnMsg"].ToString(), result["ReturnCode"].ToString());
					// For example, "1212000101" becomes Huawei1212000101; any other non-success
					// code becomes Huawei230010.
					switch (result["ReturnCode"].ToString())
					{
						case "1212000101":
							throw new KSAException(KSAExceptionCode.Huawei1212000101);
						case "1211000012":
							throw new KSAException(KSAExceptionCode.Huawei1211000012);
						case "1211992089":
							throw new KSAException(KSAExceptionCode.Huawei1211992089);
						default:
							throw new KSAException(KSAExceptionCode.Huawei230010);
					}
				}
				return result["ReturnCode"];
			}
			catch (Exception ex) when (ex.InnerException is SocketException)
			{
				// The KSAExceptions thrown above have no SocketException inner, so they pass
				// through this filter unchanged.
				throw new KSAException(KSAExceptionCode.Huawei230003);
			}
		}

		/// <summary>
		/// Reads the return code and message from the JSON form of a SOAP reply. It never throws
		/// and always returns both the ReturnCode and ReturnMsg keys.
		/// </summary>
		public static Dictionary<string, string> ExtractRspHeaderValues(string json)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			try
			{
				JObject root = JObject.Parse(json);

				// The pattern match covers both null checks and requires an object. If the
				// envelope or body is missing, nothing is added and no exception is raised.
				if (root["soapenv:Envelope"]?["soapenv:Body"] is JObject body)
				{
					// Takes the first property of the body, normally the reply element. An
					// attribute on the body element would serialize first as an "@" key and be
					// picked instead.
					string firstKey = body.Properties().FirstOrDefault()?.Name;

					if (!string.IsNullOrEmpty(firstKey))
					{
						JToken firstRsp = body[firstKey];
						// Common replies carry com:RspHeader with com:ReturnCode and
						// com:ReturnMsg.
						if (firstRsp?["com:RspHeader"] != null)
						{
							var header = firstRsp?["com:RspHeader"];
							// A missing com:ReturnCode element casts to null. The key then exists
							// with a null value, so the fallback below does not replace it.
							result["ReturnCode"] = (string)header["com:ReturnCode"];
							result["ReturnMsg"] = (string)header["com:ReturnMsg"];
						}
						else if (firstRsp?["ResultHeader"] != null)
						{
							// Blue replies use an unprefixed ResultHeader whose fields are
							// cbs:ResultCode and cbs:ResultDesc. These are stored under the same
							// keys as the common header.
							var header = firstRsp?["ResultHeader"];
							result["ReturnCode"] = (string)header["cbs:ResultCode"];
							result["ReturnMsg"] = (string)header["cbs:ResultDesc"];
						}
					}
					else
					{
						// An empty body reaches the catch below, so this text becomes the
						// ReturnMsg.
						throw new Exception("Body is not a valid.");
					}
				}
			}
			catch (Exception ex)
			{
				// Parse errors and failed casts are recorded here instead of thrown. The error
				// text is then used as the message below.
				result["Error"] = ex.Message;
			}

			// Guarantees both keys. A reply without soapenv:Envelope gives ReturnCode "" and
			// ReturnMsg "Response header not found.", while invalid JSON gives the parser's error
			// message.
			if (!result.ContainsKey("ReturnCode"))
			{
				result["ReturnCode"] = string.Empty;
				result["ReturnMsg"] = result.TryGetValue("Error", out string error) ? error : "Response header not found.";
			}

			return result;
		}
	}
}

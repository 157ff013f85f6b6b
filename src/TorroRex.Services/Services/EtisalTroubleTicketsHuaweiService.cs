/*
 * Creates and queries customer trouble tickets through a remote ticket API, and files 330330 fraud
 * or promotional reports to a separate TCC complaint endpoint. Each ticket method first requires a
 * client id, then uses the client service to load the client and its phone number, builds a
 * localized request, sends it as JSON through SendAsync and wraps the reply in a mobile DTO. The
 * lookup methods for request types, line types, main requests and sub-requests all read one cached
 * path catalogue from GetAllTTPaths and then filter, collapse and sort it for the chosen language.
 * Report types and report paths come from fixed in-memory lists that are selected by four string
 * keys. ServiceLanguage decides throughout whether English or Arabic fields are sent, compared and
 * returned.
 */
namespace TorroRex.Services.Services
{
    using Microsoft.AspNetCore.Http;
    using Microsoft.Extensions.Caching.Memory;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using TorroRex.Common.Exceptions;
    using TorroRex.Common.Extensions;
    using TorroRex.Common.Helpers;
    using TorroRex.Entities.API.Models.Base;
    using TorroRex.Entities.API.Models.EtisalModels;
    using TorroRex.Entities.API.Models.EtisalModels.CreateTT;
    using TorroRex.Entities.API.Models.EtisalModels.GetAllTTByNumber;
    using TorroRex.Entities.API.Models.EtisalModels.GetAllTTPaths;
    using TorroRex.Entities.API.Models.EtisalModels.GetTTByID;
    using TorroRex.Entities.API.Models.TCC;
    using TorroRex.Entities.API.WebParams.Mobile;
    using TorroRex.Entities.Database.Models;
    using TorroRex.Entities.Enums;
    using TorroRex.Repositories.Repositories.Contracts;
    using TorroRex.Services.Base;
    using TorroRex.Services.Comparers;
    using TorroRex.Services.Services.Contracts;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;

    /// <summary>
    /// Every remote call goes through the inherited SendAsync, which takes an HTTP method, an
    /// operation name or path, and a JSON-serialized request.
    /// </summary>
    public class EtisalTroubleTicketsHuaweiService : BaseEtisalService, IEtisalTroubleTicketsHuaweiService
    {
        #region Services

        /// <summary>
        /// Used by each ticket-creating method to require an existing client (Get) and to obtain
        /// the number that the ticket is filed under (GetPhoneNumber).
        /// </summary>
        private readonly IClientService _clientService;
        /// <summary>
        /// Read only by GenerateOperatorTCN, for the numeric suffix of each operator TCN.
        /// </summary>
        protected readonly IRandomGeneratorService _rng;

        #endregion

        #region Repositories

        protected readonly IRefundRequestRepository _refundRequestRepository;
        protected readonly IPaymentRepository _paymentRepository;

        #endregion

        #region Constants

        /// <summary>
        /// Fixed RequestType and LineType texts sent by CreateDeleteMyLineTroubleTicket, with the
        /// English or Arabic text chosen by language.
        /// </summary>
        private const string RequestServiceEN = "Request a service";
        private const string RequestServiceAR = "طلب خدمة";
        private const string PrepaidEN = "Prepaid";
        private const string PrepaidAR = "مسبق الدفع";
        /// <summary>
        /// Prefixes that drive the contact-number length rule in CreateTroubleTicket.
        /// </summary>
        private const string SA_COUNTRY_CODE = "966";
        private const string INT_COUNTRY_CODE = "0";

        #endregion

        #region Constructors

        /// <summary>
        /// Dependencies are resolved from the provider rather than injected one by one;
        /// GetRequiredService throws when IRandomGeneratorService is not registered, so
        /// construction fails early.
        /// </summary>
        public EtisalTroubleTicketsHuaweiService(IServiceProvider serviceProvider, IMemoryCache memoryCache, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, memoryCache, httpContextAccessor)
        {
            this._clientService = serviceProvider.GetClientService();
            this._refundRequestRepository = serviceProvider.GetRefundRequestRepository();
            this._paymentRepository = serviceProvider.GetPaymentRepository();
            this._rng = serviceProvider.GetRequiredService<IRandomGeneratorService>();
        }

        #endregion

        #region Staff

        /// <summary>
        /// Files a general ticket on a path the user picked, and refuses it when an open ticket
        /// with the same path already exists for the caller's number.
        /// </summary>
        public async Task<MobileCreateTTDTO> CreateTroubleTicket(CreateEtisalTroubleTicketRequest request, ServiceLanguage language, int? clientId, SessionTokenType deviceType)
        {
            // A missing id and an unknown client both raise Client20009, so the caller gets the
            // same error in either case.
            if (!clientId.HasValue)
                throw new KSAException(KSAExceptionCode.Client20009);

            var client = await this._clientService.Get(clientId.Value);

            if (client is null)
                throw new KSAException(KSAExceptionCode.Client20009);

            var phoneNumber = await this._clientService.GetPhoneNumber(clientId.Value);

            // A contact number that starts with "966" must be exactly 12 characters long, and any
            // other contact number must be exactly 10; for example, "966" followed by nine digits
            // passes, and so does "0" followed by nine digits. A null ContactNumber throws from
            // StartsWith here, before any remote call is made.
            var length = request.ContactNumber.StartsWith(SA_COUNTRY_CODE) ? 12 :
                request.ContactNumber.StartsWith(INT_COUNTRY_CODE) ? 10 : 10;

            if (request.ContactNumber.Length != length)
                throw new KSAException(KSAExceptionCode.Etisal530005);

            // This phone check runs after the contact-number check, so a wrong contact length is
            // reported first even for a client who has no phone number.
            if (string.IsNullOrEmpty(phoneNumber))
                throw new KSAException(KSAExceptionCode.General10714);

            var getAllTTRequest = new GetAllTTByNumberRequest()
            {
                MobileNumber = phoneNumber.ToSaudiNationalNumber(),
            };

            // Etisal530002 from the lookup is swallowed and leaves allTT null, so the duplicate
            // check below is skipped and creation goes ahead.
            IEnumerable<GetAllTTByNumberResponse> allTT = null;
            try
            {
                allTT = await this.SendAsync<GetAllTTByNumberRequest, IEnumerable<GetAllTTByNumberResponse>>
                    (HttpMethod.Get, "GetAllTTByNumber", JsonConvert.SerializeObject(getAllTTRequest));
            }
            catch (KSAException ex) when (ex.Code == KSAExceptionCode.Etisal530002) { }


            if (allTT?.Count() > 0)
            {
                // Only tickets whose Status is neither "Resolved" nor "Closed" count as open; the
                // comparison is exact and case-sensitive.
                var allUserTT = allTT?.Where(tt => tt.Status != "Resolved" && tt.Status != "Closed");
                // For English the request is compared with the English fields, and otherwise with
                // the Ar fields. All four of RequestType, MainRequest, SubRequest1 and SubRequest2
                // must match one open ticket before Etisal530001 is raised.
                if (language == ServiceLanguage.English ?
                    allUserTT.Any(t => t.RequestType == request.RequestType && t.MainRequest == request.MainRequest && t.SubRequest1 == request.SubRequest1 && t.SubRequest2 == request.SubRequest2) :
                    allUserTT.Any(t => t.RequestTypeAr == request.RequestType && t.MainRequestAr == request.MainRequest && t.SubRequest1Ar == request.SubRequest1 && t.SubRequest2Ar == request.SubRequest2))
                    throw new KSAException(KSAExceptionCode.Etisal530001);
            }

            // Android is sent as channel 1; iOS and every other device type are sent as 2.
            var channel = deviceType switch
            {
                SessionTokenType.Android => (short)1,
                SessionTokenType.IOs => (short)2,
                _ => (short)2,
            };

            // ClientName is chosen as follows. When FirstName is set, English gives "FirstName
            // LastName". Arabic gives the Arabic names joined when either of them is set, and the
            // converted phone number otherwise. When FirstName is empty, request.FullName is used,
            // or the converted phone number when FullName is empty too. string.Join treats null as
            // empty, so FirstName "A" with a null LastName gives "A ".
            CreateTTRequest req = new()
            {
                MobileNumber = phoneNumber.ToSaudiNationalNumber(),
                Channel = channel,
                ClientName = !string.IsNullOrEmpty(client.FirstName) ?
                    language == ServiceLanguage.English ? string.Join(" ", client.FirstName, client.LastName) :
                        (!string.IsNullOrEmpty(client.FirstNameAR) || !string.IsNullOrEmpty(client.LastNameAR)) ? string.Join(" ", client.FirstNameAR, client.LastNameAR) : phoneNumber.ToSaudiNationalNumber() :
                    !string.IsNullOrEmpty(request.FullName) ? request.FullName : phoneNumber.ToSaudiNationalNumber(),
                MainRequest = request.MainRequest,
                LineType = request.LineType,
                RequestType = request.RequestType,
                SubRequest1 = request.SubRequest1,
                SubRequest2 = request.SubRequest2,
                Title = request.Title,
                Description = request.Description,
                ContactNumber = request.ContactNumber?.ToSaudiNationalNumber()
            };

            var response = await this.SendAsync<CreateTTRequest, CreateTTResponse>
                (HttpMethod.Post, "CreateTT", JsonConvert.SerializeObject(req));

            // The ticket counts as created only when Response equals "Ticket created successfully"
            // exactly, compared ordinally and case-sensitively; any other text, or an empty or
            // whitespace reply, raises Etisal530003.
            if (string.IsNullOrWhiteSpace(response.Response) || !response.Response.Equals("Ticket created successfully"))
                throw new KSAException(KSAExceptionCode.Etisal530003);

            return new MobileCreateTTDTO(response);
        }

        /// <summary>
        /// Fetches one ticket by its numeric id, always scoped to the caller's own converted phone
        /// number.
        /// </summary>
        public async Task<MobileGetTTByIDDTO> QueryTroubleTicketDetails(long id, ServiceLanguage language, int? clientId)
        {
            if (!clientId.HasValue)
                throw new KSAException(KSAExceptionCode.Client20009);

            var phoneNumber = await this._clientService.GetPhoneNumber(clientId.Value);

            if (string.IsNullOrEmpty(phoneNumber))
                throw new KSAException(KSAExceptionCode.General10714);

            phoneNumber = phoneNumber.ToSaudiNationalNumber();

            // The id is padded with zeros to 10 digits behind the "RBM" prefix, so id 123 becomes
            // "RBM0000000123". PadLeft never truncates, so an id of more than 10 digits is kept
            // whole.
            GetTTByIDRequest getTTById = new()
            {
                MobileNumber = phoneNumber,
                TicketID = $"RBM{(id.ToString().PadLeft(10, '0'))}"
            };

            var response = await this.SendAsync<GetTTByIDRequest, GetTTByIDResponse>
                (HttpMethod.Get, "GetTTByID", JsonConvert.SerializeObject(getTTById));

            // The flag is true when MainRequest is the SIM-deactivation text in either language,
            // which is the MainRequest that CreateDeleteMyLineTroubleTicket sends. A null response
            // gives a false flag and is passed to the DTO as null.
            return new MobileGetTTByIDDTO(phoneNumber, response, language, response?.MainRequest == "SIM deactivation" || response?.MainRequest == "الغاء الشريحة");
        }

        /// <summary>
        /// Lists the caller's tickets, narrowed and sorted by SetFilters.
        /// </summary>
        public async Task<BaseListResponse<MobileGetAllTTByNumberDTO>> QueryTroubleTicketList(MobileTroubleTicketsParameters parameters, ServiceLanguage language, int? clientId)
        {
            if (!clientId.HasValue)
                throw new KSAException(KSAExceptionCode.Client20009);

            var phoneNumber = await this._clientService.GetPhoneNumber(clientId.Value);

            if (string.IsNullOrEmpty(phoneNumber))
                throw new KSAException(KSAExceptionCode.General10714);

            var req = new GetAllTTByNumberRequest
            {
                MobileNumber = phoneNumber.ToSaudiNationalNumber(),
            };

            IEnumerable<GetAllTTByNumberResponse> response = null;
            try
            {
                // SetFilters sits inside the try, so when the lookup throws Etisal530002 no
                // filtering runs and the list stays null.
                response = await this.SendAsync<GetAllTTByNumberRequest, IEnumerable<GetAllTTByNumberResponse>>
                    (HttpMethod.Get, "GetAllTTByNumber", JsonConvert.SerializeObject(req));

                response = SetFilters(parameters, language, response);
            }
            catch (KSAException ex) when (ex.Code == KSAExceptionCode.Etisal530002) { }

            // Here the SIM-deactivation flag tests Title rather than MainRequest;
            // CreateDeleteMyLineTroubleTicket sets both to the same text. When response is null,
            // the list response is built from null.
            return new BaseListResponse<MobileGetAllTTByNumberDTO>
                (response?.Select(tt => new MobileGetAllTTByNumberDTO(tt, language, tt.Title == "SIM deactivation" || tt.Title == "الغاء الشريحة")));
        }

        /// <summary>
        /// Files a SIM-deactivation ticket with fixed localized texts. mobileNumber, when given,
        /// replaces MobileNumber, but ContactNumber is always the client's own converted number.
        /// </summary>
        public async Task<MobileCreateTTDTO> CreateDeleteMyLineTroubleTicket(ServiceLanguage language, int? clientId, SessionTokenType deviceType, string mobileNumber = null)
        {
            if (!clientId.HasValue)
                throw new KSAException(KSAExceptionCode.Client20009);

            var client = await this._clientService.Get(clientId.Value);

            if (client is null)
                throw new KSAException(KSAExceptionCode.Client20009);

            var phoneNumber = await this._clientService.GetPhoneNumber(clientId.Value);

            if (string.IsNullOrEmpty(phoneNumber))
                throw new KSAException(KSAExceptionCode.General10714);

            var channel = deviceType switch
            {
                SessionTokenType.Android => (short)1,
                SessionTokenType.IOs => (short)2,
                _ => (short)2,
            };

            // Names are joined with no emptiness check, so a client without Arabic names gets " "
            // as the Arabic ClientName. SubRequest1 and SubRequest2 are sent empty.
            CreateTTRequest req = new()
            {
                MobileNumber = mobileNumber ?? phoneNumber.ToSaudiNationalNumber(),
                Channel = channel,
                ClientName = language == ServiceLanguage.English ? string.Join(" ", client.FirstName, client.LastName) :
                    string.Join(" ", client.FirstNameAR, client.LastNameAR),
                RequestType = language == ServiceLanguage.English ? RequestServiceEN : RequestServiceAR,
                LineType = language == ServiceLanguage.English ? PrepaidEN : PrepaidAR,
                MainRequest = language == ServiceLanguage.English ? "SIM deactivation" : "الغاء الشريحة",
                SubRequest1 = string.Empty,
                SubRequest2 = string.Empty,
                Title = language == ServiceLanguage.English ? "SIM deactivation" : "الغاء الشريحة",
                Description = language == ServiceLanguage.English ? "SIM deactivation" : "الغاء الشريحة",
                ContactNumber = phoneNumber.ToSaudiNationalNumber()
            };

            // The reply is wrapped as returned, with no check of its success text.
            var response = await this.SendAsync<CreateTTRequest, CreateTTResponse>
                (HttpMethod.Post, "CreateTT", JsonConvert.SerializeObject(req));

            return new MobileCreateTTDTO(response);
        }

        /// <summary>
        /// Files a refund ticket whose bank details travel in AdditionalFields.
        /// </summary>
        public async Task<MobileCreateTTDTO> CreateRefundTroubleTicket(CreateRefundTroubleTicket request, ServiceLanguage language, int? clientId, SessionTokenType deviceType, string mobileNumber = null)
        {
            if (!clientId.HasValue)
                throw new KSAException(KSAExceptionCode.Client20009);

            var client = await this._clientService.Get(clientId.Value);

            if (client is null)
                throw new KSAException(KSAExceptionCode.Client20009);

            var phoneNumber = await this._clientService.GetPhoneNumber(clientId.Value);

            if (string.IsNullOrEmpty(phoneNumber))
                throw new KSAException(KSAExceptionCode.General10714);

            var channel = deviceType switch
            {
                SessionTokenType.Android => (short)1,
                SessionTokenType.IOs => (short)2,
                _ => (short)2,
            };

            // Only the exact RefundType "Bank Account" requires both BankName and IBAN, failing
            // with TroubleTicket560001 otherwise. Other refund types pass without them, and null
            // values are sent as empty strings.
            if (request.RefundType == "Bank Account")
            {
                if (string.IsNullOrEmpty(request.BankName) || string.IsNullOrEmpty(request.IBAN))
                    throw new KSAException(KSAExceptionCode.TroubleTicket560001);
            }

            // Both MobileNumber and ContactNumber take mobileNumber when it is given, and the
            // client's converted number otherwise. MainRequest and LineType carry the same refund
            // text.
            CreateRefundTTRequest req = new()
            {
                MobileNumber = mobileNumber ?? phoneNumber.ToSaudiNationalNumber(),
                Channel = channel,
                ClientName = language == ServiceLanguage.English ? string.Join(" ", client.FirstName, client.LastName) :
                    string.Join(" ", client.FirstNameAR, client.LastNameAR),
                MainRequest = language == ServiceLanguage.English ? "Refund amount request" : "طلب استرداد مبالغ",
                LineType = language == ServiceLanguage.English ? "Refund amount request" : "طلب استرداد مبالغ",
                RequestType = language == ServiceLanguage.English ? "Complaint" : "شكوى",
                SubRequest1 = string.Empty,
                SubRequest2 = string.Empty,
                Title = language == ServiceLanguage.English ? "Refund" : "استرداد مبالغ",
                Description = language == ServiceLanguage.English ? "Refund bundle amount" : "استرداد مبلغ الباقة",
                ContactNumber = mobileNumber ?? phoneNumber.ToSaudiNationalNumber(),
                AdditionalFields = new()
                {
                    AmountToBeReturned = request.AmountToBeReturned.ToString(),
                    RefundType = request.RefundType,
                    BankName = request.BankName ?? string.Empty,
                    IBAN = request.IBAN ?? string.Empty
                }
            };

            // The whole serialized body is written at Information level before the send, so it
            // reaches the log even when the call fails.
            this._logger.LogInformation("Etisal service request body @createRefundTT: {body}", JsonConvert.SerializeObject(req));

            // Refunds go to the same CreateTT operation as general tickets, and the reply is read
            // as CreateTTResponse.
            var response = await this.SendAsync<CreateRefundTTRequest, CreateTTResponse>
                (HttpMethod.Post, "CreateTT", JsonConvert.SerializeObject(req));

            return new MobileCreateTTDTO(response);
        }

        /// <summary>
        /// Files a 330330 report to the TCC complaint endpoint rather than the ticket API.
        /// Substrings of request.SubRequest decide which inputs are required and how the reported
        /// identity is sent.
        /// </summary>
        public async Task<MobileCreateTCCDTO> Create330330ReportsTicket(CreateTroubleTicketRequest request, ServiceLanguage language, int? clientId, SessionTokenType deviceType)
        {
            // For a "SENDER_ID" sub-request the contact is a sender name of 2 to 11 characters
            // inclusive, or TCC99111 is raised. Any other sub-request needs a valid phone number,
            // or Client20004 is raised. These checks run before the client-id check.
            if (request.SubRequest.Contains("SENDER_ID"))
            {
                if (request.ContactNumber.Length < 2 || request.ContactNumber.Length > 11)
                    throw new KSAException(KSAExceptionCode.TCC99111);
            }
            else
            {
                if (!request.ContactNumber.IsValidPhoneNumber())
                    throw new KSAException(KSAExceptionCode.Client20004);
            }

            if (!clientId.HasValue)
                throw new KSAException(KSAExceptionCode.Client20009);

            var client = await this._clientService.Get(clientId.Value);

            if (client is null)
                throw new KSAException(KSAExceptionCode.Client20009);

            var phoneNumber = await this._clientService.GetPhoneNumber(clientId.Value);

            if (string.IsNullOrEmpty(phoneNumber))
                throw new KSAException(KSAExceptionCode.General10714);


            // The Contains checks are ordinal and case-sensitive. For example,
            // "WHATS_APP_LOCAL_CELL_FRAUD_MESSAGE" hits both the MESSAGE rule (Description
            // required, Client20033) and the WHATS_APP rule (ContentType required, TCC99113),
            // while "LOCAL_CELL_FRAUD_CALL" hits neither.
            if (request.SubRequest.Contains("MESSAGE"))
                if (string.IsNullOrEmpty(request.Description))
                    throw new KSAException(KSAExceptionCode.Client20033);

            if (request.SubRequest.Contains("WHATS_APP"))
                if (string.IsNullOrEmpty(request.ContentType))
                    throw new KSAException(KSAExceptionCode.TCC99113);

            // A new operator TCN is generated for each call, and Rating is sent as its string
            // form.
            CreateTCCRequest req = new()
            {
                ReporterNumber = phoneNumber.ToSaudiNationalNumber(),
                TypeOfComplaint = request.SubRequest,
                OperatorTcn = await GenerateOperatorTCN(),
                Rating = request.Rating.ToString(),
                Feedback = request.FeedBack
            };

            // A sender name is sent unchanged; any other contact is converted with
            // ToSaudiNationalNumber, which is why it was validated as a phone number above.
            if (request.SubRequest.Contains("SENDER_ID"))
            {
                req.ReportedIdentity = request.ContactNumber;
            }
            else
            {
                req.ReportedIdentity = request.ContactNumber.ToSaudiNationalNumber();
            }

            if (request.SubRequest.Contains("WHATS_APP"))
            {
                req.ContentType = request.ContentType;
            }

            if (request.SubRequest.Contains("MESSAGE"))
            {
                req.Message = request.Description;
            }


            // The complaint path is appended to the configured TCC endpoint, unlike the bare
            // operation names used for the ticket API.
            var response = await this.SendAsync<CreateTCCRequest, CreateTCCResponse>
                (HttpMethod.Post, $"{this._general.TCCConfig.EndPoint}/threeThirty/complaint/addComplaint", JsonConvert.SerializeObject(req));

            // Code 1 is success. Each listed code raises its own TCC exception, and any other code
            // raises TCC99100. A code of 13 from the server raises the same TCC99113 as the local
            // missing-ContentType check.
            switch (response.Code)
            {
                case 4: throw new KSAException(KSAExceptionCode.TCC99104);
                case 5: throw new KSAException(KSAExceptionCode.TCC99105);
                case 6: throw new KSAException(KSAExceptionCode.TCC99106);
                case 8: throw new KSAException(KSAExceptionCode.TCC99108);
                case 10: throw new KSAException(KSAExceptionCode.TCC99110);
                case 13: throw new KSAException(KSAExceptionCode.TCC99113);
                case 41: throw new KSAException(KSAExceptionCode.TCC99141);
                case 60: throw new KSAException(KSAExceptionCode.TCC99160);
                case 61: throw new KSAException(KSAExceptionCode.TCC99161);
                case 62: throw new KSAException(KSAExceptionCode.TCC99162);
                case 69: throw new KSAException(KSAExceptionCode.TCC99169);

                default:
                    if (response.Code != 1)
                        throw new KSAException(KSAExceptionCode.TCC99100);

                    break;
            }

            return new MobileCreateTCCDTO(response.Tcn, request.Rating, client,
                this._general.TCCConfig, language);
        }
        /// <summary>
        /// Returns distinct request-type names in the chosen language, optionally narrowed by a
        /// search on Name.
        /// </summary>
        public async Task<BaseListResponse<string>> GetRequestTypes(MobileTroubleTicketPathsParameters parameters, ServiceLanguage language)
        {
            var paths = await GetAllTTPaths();

            // The query is deferred, so building it runs no comparison. When run, it lower-cases
            // both sides with the current culture, which makes it a case-insensitive contains over
            // the full catalogue.
            var searchCondition = paths.Where(r => language != ServiceLanguage.English ?
                r.RequestTypeAr.ToLower().Contains(parameters?.Name?.ToLower()) : r.RequestType.ToLower().Contains(parameters?.Name?.ToLower()));

            // The lambda ignores its argument and returns searchCondition, which is built over the
            // same full list.
            List<string> requestTypes = (
                paths.If(!string.IsNullOrEmpty(parameters?.Name), x => searchCondition)
                .Select(x => language == ServiceLanguage.English ? x.RequestType : x.RequestTypeAr)
                .Distinct().ToList()
                );

            // The placeholders "--" and "" are dropped. The list is already distinct, so one
            // Remove clears each of them.
            if (requestTypes.Contains("--"))
            {
                requestTypes.Remove("--");
            }

            if (requestTypes.Contains(""))
            {
                requestTypes.Remove("");
            }

            return new(requestTypes);
        }
        /// <summary>
        /// Returns SubRequest2 entries with their parent SubRequest1 name; the client lookup only
        /// enforces an existing client.
        /// </summary>
        public async Task<BaseListResponse<SubRequest2DTO>> GetSubRequest2List(MobileTroubleTicketPathsParameters parameters, ServiceLanguage language, int? clientId)
        {
            if (!clientId.HasValue)
                throw new KSAException(KSAExceptionCode.Client20009);

            var client = await this._clientService.Get(clientId.Value);

            if (client is null)
                throw new KSAException(KSAExceptionCode.Client20009);

            // Rows with an empty SubRequest1 are dropped, then one row is kept per SubRequest2,
            // ignoring case. The kept row is the first in catalogue order, and in Arabic mode its
            // Ar texts are shown, so Arabic variants under one English SubRequest2 collapse into
            // one entry.
            var paths = (await GetAllTTPaths()).
                           Where(x => !string.IsNullOrEmpty(x.SubRequest1)).
                           GroupBy(x => x.SubRequest2, StringComparer.OrdinalIgnoreCase).
                           Select(x => x.FirstOrDefault());

            var searchCondition = paths?.Where(r => language != ServiceLanguage.English ?
                r.SubRequest2Ar.ToLower().Contains(parameters?.Name?.ToLower()) : r.SubRequest2.ToLower().Contains(parameters?.Name?.ToLower()));

            // After deduplication with the comparer, entries are sorted by SubRequest1 and then by
            // SubRequest2.
            return new(
                paths?.If(!string.IsNullOrEmpty(parameters?.Name), x => searchCondition).
                Select(x => (language == ServiceLanguage.English) ? new SubRequest2DTO(x.Id, x.SubRequest2, x.SubRequest1) : new SubRequest2DTO(x.Id, x.SubRequest2Ar, x.SubRequest1Ar)).
                Distinct(EtisalTTPathsComparer.SubRequest2Comparer).OrderBy(x => x.SubRequest1).ThenBy(x => x.SubRequest2)
                );
        }

        /// <summary>
        /// Returns line types paired with their request type, deduplicated with the comparer and
        /// not sorted.
        /// </summary>
        public async Task<BaseListResponse<LineTypeDTO>> GetLineTypes(MobileTroubleTicketPathsParameters parameters, ServiceLanguage language)
        {
            var paths = await GetAllTTPaths();

            var searchCondition = paths.Where(r => language != ServiceLanguage.English ?
                r.LineTypeAr.ToLower().Contains(parameters?.Name?.ToLower()) : r.LineType.ToLower().Contains(parameters?.Name?.ToLower()));

            return new(
                paths.If(!string.IsNullOrEmpty(parameters?.Name), x => searchCondition).
                Select(x => language == ServiceLanguage.English ? new LineTypeDTO(x.RequestType, x.LineType) : new LineTypeDTO(x.RequestTypeAr, x.LineTypeAr)).
                Distinct(EtisalTTPathsComparer.LineTypeComparer)
                );
        }

        /// <summary>
        /// Returns the main requests under one request type, sorted by line type and then by name.
        /// </summary>
        public async Task<BaseListResponse<MainRequestDTO>> GetMainRequests(string requestType, MobileTroubleTicketPathsParameters parameters, ServiceLanguage language)
        {
            var paths = await GetAllTTPaths();

            // requestType must equal the catalogue text in the chosen language exactly, case
            // included; a value that matches nothing gives an empty list.
            paths = paths.Where(r => language == ServiceLanguage.English ?
                r.RequestType == requestType : r.RequestTypeAr == requestType);

            var searchCondition = paths?.Where(r => language != ServiceLanguage.English ?
                r.MainRequestAr.ToLower().Contains(parameters?.Name?.ToLower()) : r.MainRequest.ToLower().Contains(parameters?.Name?.ToLower()));

            return new(
                paths?.If(!string.IsNullOrEmpty(parameters?.Name), x => searchCondition).
                Select(x => language == ServiceLanguage.English ? new MainRequestDTO(x.Id, x.MainRequest, x.LineType) : new MainRequestDTO(x.Id, x.MainRequestAr, x.LineTypeAr)).
                Distinct(EtisalTTPathsComparer.MainRequestComparer).OrderBy(x => x.LineType).ThenBy(x => x.MainRequest)
                );
        }

        /// <summary>
        /// Maps one of the four keys from Get330330ReportTypes to its fixed path list; an unknown
        /// or null key returns an empty list. Every path is wrapped with 0 and the language.
        /// </summary>
        public async Task<List<AllReports>> Get330330ReportRequests(string Key, ServiceLanguage language)
        {
            var AllReports = new List<AllReports>();
            if (Key == "FraudSMS")
            {
                var paths = await GetFraudSMSTTPathsTCC();

                foreach (var path in paths)
                {
                    AllReports.Add(new AllReports(path, 0, language));
                }
            }
            else if (Key == "FraudCalls")
            {
                var paths = await GetFraudCallTTPathsTCC();

                foreach (var path in paths)
                {
                    AllReports.Add(new AllReports(path, 0, language));
                }
            }

            else if (Key == "FraudAds")
            {
                var paths = await GetFraudAdsTTPathsTCC();

                foreach (var path in paths)
                {
                    AllReports.Add(new AllReports(path, 0, language));
                }
            }

            else if (Key == "FraudAdsCall")
            {
                var paths = await GetFraudAdsCallTTPathsTCC();

                foreach (var path in paths)
                {
                    AllReports.Add(new AllReports(path, 0, language));
                }
            }



            return AllReports;
        }
        /// <summary>
        /// Keys are identical in both languages and only Value is localized; these keys are the
        /// ones Get330330ReportRequests accepts.
        /// </summary>
        public List<ReportTypes> Get330330ReportTypes(ServiceLanguage language)
        {
            var ReportTypes = new List<ReportTypes>();

            if (language == ServiceLanguage.English)
            {
                ReportTypes.Add(new ReportTypes()
                {
                    Key = "FraudSMS",
                    Value = "Fraud SMS"
                });
                ReportTypes.Add(new ReportTypes()
                {
                    Key = "FraudCalls",
                    Value = "Fraud calls"
                });
                ReportTypes.Add(new ReportTypes()
                {
                    Key = "FraudAds",
                    Value = "Promotional SMS"
                });
                ReportTypes.Add(new ReportTypes()
                {
                    Key = "FraudAdsCall",
                    Value = "Promotional calls"
                });
            }
            else
            {
                ReportTypes.Add(new ReportTypes()
                {
                    Key = "FraudSMS",
                    Value = "الرسائل الاحتيالية"
                });
                ReportTypes.Add(new ReportTypes()
                {
                    Key = "FraudCalls",
                    Value = "المكالمات الاحتيالية"
                });
                ReportTypes.Add(new ReportTypes()
                {
                    Key = "FraudAds",
                    Value = "الرسائل الدعائية"
                });
                ReportTypes.Add(new ReportTypes()
                {
                    Key = "FraudAdsCall",
                    Value = "المكالمات الدعائية"
                });
            }


            return ReportTypes;
        }

        /// <summary>
        /// Returns SubRequest1 entries with their main request; the client lookup only enforces an
        /// existing client.
        /// </summary>
        public async Task<BaseListResponse<SubRequest1DTO>> GetSubRequest1List(MobileTroubleTicketPathsParameters parameters, ServiceLanguage language, int? clientId)
        {
            if (!clientId.HasValue)
                throw new KSAException(KSAExceptionCode.Client20009);

            var client = await this._clientService.Get(clientId.Value);

            if (client is null)
                throw new KSAException(KSAExceptionCode.Client20009);

            // Unlike GetSubRequest2List, rows with an empty SubRequest1 are kept here. One row is
            // kept per SubRequest1, ignoring case, and the first in catalogue order wins.
            var paths = (await GetAllTTPaths()).
                                GroupBy(x => x.SubRequest1, StringComparer.OrdinalIgnoreCase).
                                Select(x => x.FirstOrDefault());

            var searchCondition = paths?.Where(r => language != ServiceLanguage.English ?
                r.SubRequest1Ar.ToLower().Contains(parameters?.Name?.ToLower()) : r.SubRequest1.ToLower().Contains(parameters?.Name?.ToLower()));

            // Results are ordered by MainRequest and then by SubRequest1.
            return new(
                paths?.If(!string.IsNullOrEmpty(parameters?.Name), x => searchCondition).
                Select(x => (language == ServiceLanguage.English) ? new SubRequest1DTO(x.Id, x.SubRequest1, x.MainRequest) : new SubRequest1DTO(x.Id, x.SubRequest1Ar, x.MainRequestAr)).
                Distinct(EtisalTTPathsComparer.SubRequest1Comparer).OrderBy(x => x.MainRequest).ThenBy(x => x.SubRequest1)
                );
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The catalogue is fetched once and kept under a fixed key in the shared memory cache, so
        /// every caller that uses this cache sees the same list. The entry expires when either
        /// limit passes: the absolute age, or the idle time, both in days from configuration. When
        /// SendAsync throws, nothing is cached and the next call fetches again.
        /// </summary>
        private async Task<IEnumerable<GetAllTTPathsResponse>> GetAllTTPaths()
        {
            var key = "EtisalAllTTPaths";

            return await this._cache.GetOrCreateAsync(key, async (ICacheEntry entry) =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(this._general.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(this._general.General.cachingSlidingExpirationDays));

                return await this.SendAsync<GetAllTTPathsRequest, IEnumerable<GetAllTTPathsResponse>>
                    (HttpMethod.Get, "GetAllTTPaths", JsonConvert.SerializeObject(new GetAllTTPathsRequest()));
            });
        }
        /// <summary>
        /// Fraud-SMS report paths, built as a new list on each call. Their SubRequest1 codes carry
        /// the SENDER_ID, WHATS_APP and MESSAGE markers that Create330330ReportsTicket tests.
        /// </summary>
        private async Task<IEnumerable<GetAllTTPathsResponse>> GetFraudSMSTTPathsTCC()
        {
            return new List<GetAllTTPathsResponse>
            {
                new GetAllTTPathsResponse()
                {
                    Id = 1,
                    RequestType = "Complaint",
                    RequestTypeAr = "شكوى",
                    LineType = "SMS from local cell",
                    LineTypeAr = "رسائل نصية من أرقام متنقلة محلية",
                    MainRequest = "SMS",
                    MainRequestAr = "SMS",
                    SubRequest1 = "LOCAL_CELL_FRAUD_MESSAGE",
                    SubRequest1Ar = "LOCAL_CELL_FRAUD_MESSAGE",
                    SubRequest2 = "SMS from local cell",
                    SubRequest2Ar = "رسائل نصية من أرقام متنقلة محلية"
                },
                new GetAllTTPathsResponse()
                {
                    Id = 2,
                    RequestType = "Complaint",
                    RequestTypeAr = "شكوى",
                    LineType = "SMS from international number",
                    LineTypeAr = "رسائل نصية من أرقام دولية",
                    MainRequest = "SMS",
                    MainRequestAr = "SMS",
                    SubRequest1 = "INTERNATIONAL_FRAUD_MESSAGE",
                    SubRequest1Ar = "INTERNATIONAL_FRAUD_MESSAGE",
                    SubRequest2 = "SMS from international number",
                    SubRequest2Ar = "رسائل نصية من أرقام دولية"
                },
                new GetAllTTPathsResponse()
                {
                    Id = 3,
                    RequestType = "Complaint",
                    RequestTypeAr = "شكوى",
                    LineType = "WhatsApp messages from local cell",
                    LineTypeAr = "رسائل واتساب من أرقام متنقلة محلية",
                    MainRequest = "SMS",
                    MainRequestAr = "SMS",
                    SubRequest1 = "WHATS_APP_LOCAL_CELL_FRAUD_MESSAGE",
                    SubRequest1Ar = "WHATS_APP_LOCAL_CELL_FRAUD_MESSAGE",
                    SubRequest2 = "WhatsApp messages from local cell",
                    SubRequest2Ar = "رسائل واتساب من أرقام متنقلة محلية"
                },
                new GetAllTTPathsResponse()
                {
                    Id = 4,
                    RequestType = "Complaint",
                    RequestTypeAr = "شكوى",
                    LineType = "WhatsApp messages from international",
                    LineTypeAr = "رسائل واتساب من أرقام دولية",
                    MainRequest = "SMS",
                    MainRequestAr = "SMS",
                    SubRequest1 = "WHATS_APP_INTERNATIONAL_FRAUD_MESSAGE",
                    SubRequest1Ar = "WHATS_APP_INTERNATIONAL_FRAUD_MESSAGE",
                    SubRequest2 = "WhatsApp messages from international",
                    SubRequest2Ar = "رسائل واتساب من أرقام دولية"
                },
                new GetAllTTPathsResponse()
                {
                    Id = 5,
                    RequestType = "Complaint",
                    RequestTypeAr = "شكوى",
                    LineType = "SMS received from a sender name",
                    LineTypeAr = "رسائل نصية من أسماء مرسلين",
                    MainRequest = "SMS",
                    MainRequestAr = "SMS",
                    SubRequest1 = "SENDER_ID_FRAUD_MESSAGE",
                    SubRequest1Ar = "SENDER_ID_FRAUD_MESSAGE",
                    SubRequest2 = "SMS received from a sender name",
                    SubRequest2Ar = "رسائل نصية من أسماء مرسلين"
                },
            };
        }

        /// <summary>
        /// Fraud-call report paths. None of their codes contains MESSAGE, WHATS_APP or SENDER_ID,
        /// so a report on them needs only a valid phone number as the contact.
        /// </summary>
        private async Task<IEnumerable<GetAllTTPathsResponse>> GetFraudCallTTPathsTCC()
        {
            return new List<GetAllTTPathsResponse>
            {
                new GetAllTTPathsResponse()
                {
                    Id = 4,
                    RequestType = "Complaint",
                    RequestTypeAr = "شكوى",
                    LineType = "Fraud calls from local cell phone",
                    LineTypeAr = "مكالمات احتيالية من أرقام متنقلة محلية",
                    MainRequest = "Calls",
                    MainRequestAr = "Calls",
                    SubRequest1 = "LOCAL_CELL_FRAUD_CALL",
                    SubRequest1Ar = "LOCAL_CELL_FRAUD_CALL",
                    SubRequest2 = "Fraud calls from local cell phone",
                    SubRequest2Ar = "مكالمات احتيالية من أرقام متنقلة محلية"
                },
                new GetAllTTPathsResponse()
                {
                    Id = 5,
                    RequestType = "Complaint",
                    RequestTypeAr = "شكوى",
                    LineType = "Fraud calls from international number",
                    LineTypeAr = "مكالمات احتيالية من أرقام دولية",
                    MainRequest = "Calls",
                    MainRequestAr = "Calls",
                    SubRequest1 = "INTERNATIONAL_FRAUD_CALL",
                    SubRequest1Ar = "INTERNATIONAL_FRAUD_CALL",
                    SubRequest2 = "Fraud calls from international number",
                    SubRequest2Ar = "مكالمات احتيالية من أرقام دولية"
                },
                new GetAllTTPathsResponse()
                {
                    Id = 6,
                    RequestType = "Complaint",
                    RequestTypeAr = "شكوى",
                    LineType = "Fraud calls from landline",
                    LineTypeAr = "مكالمات احتيالية من أرقام محلية ثابتة",
                    MainRequest = "Calls",
                    MainRequestAr = "Calls",
                    SubRequest1 = "LOCAL_LANDLINE_FRAUD_CALL",
                    SubRequest1Ar = "LOCAL_LANDLINE_FRAUD_CALL",
                    SubRequest2 = "Fraud calls from landline",
                    SubRequest2Ar = "مكالمات احتيالية من أرقام محلية ثابتة"
                }
            };
        }
        /// <summary>
        /// Promotional-SMS report paths, following the same five shapes as the fraud-SMS list but
        /// with ADS codes.
        /// </summary>
        private async Task<IEnumerable<GetAllTTPathsResponse>> GetFraudAdsTTPathsTCC()
        {
            return new List<GetAllTTPathsResponse>
            {
                new GetAllTTPathsResponse()
                {
                    Id = 7,
                    RequestType = "Complaint",
                    RequestTypeAr = "شكوى",
                    LineType = "SMS from local cell",
                    LineTypeAr = "رسائل نصية من أرقام متنقلة محلية",
                    MainRequest = "SMS",
                    MainRequestAr = "SMS",
                    SubRequest1 = "LOCAL_CELL_ADS_MESSAGE",
                    SubRequest1Ar = "LOCAL_CELL_ADS_MESSAGE",
                    SubRequest2 = "SMS from local cell",
                    SubRequest2Ar = "رسائل نصية من أرقام متنقلة محلية"
                },
                new GetAllTTPathsResponse()
                {
                    Id = 8,
                    RequestType = "Complaint",
                    RequestTypeAr = "شكوى",
                    LineType = "SMS from international number",
                    LineTypeAr = "رسائل نصية من أرقام دولية",
                    MainRequest = "SMS",
                    MainRequestAr = "SMS",
                    SubRequest1 = "INTERNATIONAL_ADS_MESSAGE",
                    SubRequest1Ar = "INTERNATIONAL_ADS_MESSAGE",
                    SubRequest2 = "SMS from international number",
                    SubRequest2Ar = "رسائل نصية من أرقام دولية"
                },
                new GetAllTTPathsResponse()
                {
                    Id = 9,
                    RequestType = "Complaint",
                    RequestTypeAr = "شكوى",
                    LineType = "WhatsApp messages from local cell",
                    LineTypeAr = "رسائل واتساب من أرقام متنقلة محلية",
                    MainRequest = "SMS",
                    MainRequestAr = "SMS",
                    SubRequest1 = "WHATS_APP_LOCAL_CELL_ADS_MESSAGE",
                    SubRequest1Ar = "WHATS_APP_LOCAL_CELL_ADS_MESSAGE",
                    SubRequest2 = "WhatsApp messages from local cell",
                    SubRequest2Ar = "رسائل واتساب من أرقام متنقلة محلية"
                },
                new GetAllTTPathsResponse()
                {
                    Id = 10,
                    RequestType = "Complaint",
                    RequestTypeAr = "شكوى",
                    LineType = "WhatsApp messages from international",
                    LineTypeAr = "رسائل واتساب من أرقام دولية",
                    MainRequest = "SMS",
                    MainRequestAr = "SMS",
                    SubRequest1 = "WHATS_APP_INTERNATIONAL_ADS_MESSAGE",
                    SubRequest1Ar = "WHATS_APP_INTERNATIONAL_ADS_MESSAGE",
                    SubRequest2 = "WhatsApp messages from international",
                    SubRequest2Ar = "رسائل واتساب من أرقام دولية"
                },
                new GetAllTTPathsResponse()
                {
                    Id = 11,
                    RequestType = "Complaint",
                    RequestTypeAr = "شكوى",
                    LineType = "SMS received from a sender name",
                    LineTypeAr = "رسائل نصية من أسماء مرسلين",
                    MainRequest = "SMS",
                    MainRequestAr = "SMS",
                    SubRequest1 = "SENDER_ID_ADS_MESSAGE",
                    SubRequest1Ar = "SENDER_ID_ADS_MESSAGE",
                    SubRequest2 = "SMS received from a sender name",
                    SubRequest2Ar = "رسائل نصية من أسماء مرسلين"
                }
            };
        }
        /// <summary>
        /// Promotional-call report paths; like the fraud calls, their codes contain none of the
        /// message markers.
        /// </summary>
        private async Task<IEnumerable<GetAllTTPathsResponse>> GetFraudAdsCallTTPathsTCC()
        {
            return new List<GetAllTTPathsResponse>
            {
                new GetAllTTPathsResponse()
                {
                    Id = 12,
                    RequestType = "Complaint",
                    RequestTypeAr = "شكوى",
                    LineType = "Promotional calls from local cell",
                    LineTypeAr = "مكالمات من ارقام متنقلة محلية",
                    MainRequest = "Calls",
                    MainRequestAr = "Calls",
                    SubRequest1 = "LOCAL_CELL_ADS_CALL",
                    SubRequest1Ar = "LOCAL_CELL_ADS_CALL",
                    SubRequest2 = "Promotional calls from local cell",
                    SubRequest2Ar = "مكالمات من ارقام متنقلة محلية"
                },
                new GetAllTTPathsResponse()
                {
                    Id = 13,
                    RequestType = "Complaint",
                    RequestTypeAr = "شكوى",
                    LineType = "Promotional calls from international number",
                    LineTypeAr = "مكالمات من أرقام دولية",
                    MainRequest = "Calls",
                    MainRequestAr = "Calls",
                    SubRequest1 = "INTERNATIONAL_ADS_CALL",
                    SubRequest1Ar = "INTERNATIONAL_ADS_CALL",
                    SubRequest2 = "Promotional calls from international number",
                    SubRequest2Ar = "مكالمات من أرقام دولية"
                },
                new GetAllTTPathsResponse()
                {
                    Id = 14,
                    RequestType = "Complaint",
                    RequestTypeAr = "شكوى",
                    LineType = "Promotional calls from local landline",
                    LineTypeAr = "مكالمات من ارقام ثابتة محلية",
                    MainRequest = "Calls",
                    MainRequestAr = "Calls",
                    SubRequest1 = "LOCAL_LANDLINE_ADS_CALL",
                    SubRequest1Ar = "LOCAL_LANDLINE_ADS_CALL",
                    SubRequest2 = "Promotional calls from local landline",
                    SubRequest2Ar = "مكالمات من ارقام ثابتة محلية"
                }
            };
        }

        /// <summary>
        /// Narrows and sorts the caller's tickets by the query parameters; every filter applies
        /// only when its parameter is set.
        /// </summary>
        private static IEnumerable<GetAllTTByNumberResponse> SetFilters(MobileTroubleTicketsParameters parameters, ServiceLanguage language, IEnumerable<GetAllTTByNumberResponse> response)
        {
            // A null list passes through unchanged, with no filtering or sorting.
            if (response != null)
            {
                // Channel must match exactly, while Title is a case-insensitive contains. For Id,
                // the first three characters of the ticket id are skipped and the rest is parsed,
                // so "RBM0000000123" matches Id 123. Both date bounds are inclusive.
                response = response?.If(!string.IsNullOrEmpty(parameters.Channel), r => r.Where(x => x.Channel == parameters.Channel))?.
                           If(!string.IsNullOrEmpty(parameters.Title), r => r.Where(x => x.Title.Contains(parameters.Title, StringComparison.OrdinalIgnoreCase)))?.
                           If(parameters.Id.HasValue, r => r.Where(x => long.Parse(x.Id.Substring(3)) == parameters.Id))?.
                           If(parameters.CreationDateTimeFrom.HasValue, r => r.Where(x => DateTime.Compare(x.CreationDateTime, parameters.CreationDateTimeFrom.Value) >= 0))?.
                           If(parameters.CreationDateTimeTo.HasValue, r => r.Where(x => DateTime.Compare(x.CreationDateTime, parameters.CreationDateTimeTo.Value) <= 0));

                // MainRequest, RequestType and Status are case-insensitive contains checks, made
                // against the English fields for English and against the Ar fields otherwise.
                response = language == ServiceLanguage.English ? response?.If(!string.IsNullOrEmpty(parameters.MainRequest), r => r.Where(x => x.MainRequest.Contains(parameters.MainRequest, StringComparison.OrdinalIgnoreCase)))?.
                                If(!string.IsNullOrEmpty(parameters.RequestType), r => r.Where(x => x.RequestType.Contains(parameters.RequestType, StringComparison.OrdinalIgnoreCase)))?.
                                If(!string.IsNullOrEmpty(parameters.Status), r => r.Where(x => x.Status.Contains(parameters.Status, StringComparison.OrdinalIgnoreCase))) :
                                response?.If(!string.IsNullOrEmpty(parameters.MainRequest), r => r.Where(x => x.MainRequestAr.Contains(parameters.MainRequest, StringComparison.OrdinalIgnoreCase)))?.
                                If(!string.IsNullOrEmpty(parameters.RequestType), r => r.Where(x => x.RequestTypeAr.Contains(parameters.RequestType, StringComparison.OrdinalIgnoreCase)))?.
                                   If(!string.IsNullOrEmpty(parameters.Status), r => r.Where(x => x.StatusAr.Contains(parameters.Status, StringComparison.OrdinalIgnoreCase)));


                // Sort must name a public property of GetAllTTByNumberResponse exactly, case
                // included, or the ordering throws when the list is enumerated. SortDir "ASC"
                // sorts ascending, and any other value, null included, sorts descending.
                response = parameters.SortDir == "ASC" ? response.OrderBy(x => typeof(GetAllTTByNumberResponse).GetProperty(parameters.Sort).GetValue(x, null)) :
                                                         response.OrderByDescending(x => typeof(GetAllTTByNumberResponse).GetProperty(parameters.Sort).GetValue(x, null));
            }

            return response;
        }

        /// <summary>
        /// Builds an operator TCN as "USM_" followed by the UTC time as 14 digits and a three-digit
        /// random suffix. For example, a random value of 7 becomes "007". Two calls in the same
        /// second can produce the same TCN when they draw the same number.
        /// </summary>
        public async Task<string> GenerateOperatorTCN()
        {
            var date = DateTime.UtcNow.ToString("yyyyMMddHHmmss");

            var uniqeNum = await this._rng.Range(1, 999);

            return $"USM_{date}{uniqeNum.ToString("000")}";
        }

        #endregion
    }
}

/*
 * Covers trouble tickets: creating general, delete-my-line, refund and 330330 report tickets,
 * querying a single ticket by id or a list of tickets, and reading the lookup lists of request
 * types, main requests, sub requests and line types. Every create call takes the caller's
 * SessionTokenType as deviceType, along with a service language and an optional client id.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.EtisalModels;
using TorroRex.Entities.API.Models.EtisalModels.CreateTT;
using TorroRex.Entities.API.Models.EtisalModels.GetAllTTByNumber;
using TorroRex.Entities.API.Models.EtisalModels.GetAllTTPaths;
using TorroRex.Entities.API.Models.EtisalModels.GetTTByID;
using TorroRex.Entities.API.Models.TCC;
using TorroRex.Entities.API.WebParams.Mobile;
using TorroRex.Entities.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IEtisalTroubleTicketsHuaweiService
    {
        Task<MobileCreateTTDTO> CreateTroubleTicket(CreateEtisalTroubleTicketRequest troubleTicketInfo, ServiceLanguage language, int? clientId,SessionTokenType deviceType);
        Task<MobileGetTTByIDDTO> QueryTroubleTicketDetails(long id, ServiceLanguage language, int? clientId);
        Task<BaseListResponse<MobileGetAllTTByNumberDTO>> QueryTroubleTicketList(MobileTroubleTicketsParameters parameters, ServiceLanguage serviceLanguage, int? clientId);
        /// <summary>
        /// The mobile number defaults to null, so callers may omit it; CreateRefundTroubleTicket
        /// has the same optional trailing parameter.
        /// </summary>
        Task<MobileCreateTTDTO> CreateDeleteMyLineTroubleTicket(ServiceLanguage language, int? clientId, SessionTokenType deviceType, string mobileNumber = null);
        Task<MobileCreateTTDTO> CreateRefundTroubleTicket(CreateRefundTroubleTicket request, ServiceLanguage language, int? clientId, SessionTokenType deviceType, string mobileNumber = null);
        Task<BaseListResponse<string>> GetRequestTypes(MobileTroubleTicketPathsParameters parameters, ServiceLanguage language);
        Task<BaseListResponse<SubRequest2DTO>> GetSubRequest2List(MobileTroubleTicketPathsParameters parameters, ServiceLanguage language, int? clientId);
        Task<BaseListResponse<LineTypeDTO>> GetLineTypes(MobileTroubleTicketPathsParameters parameters, ServiceLanguage language);
        Task<BaseListResponse<MainRequestDTO>> GetMainRequests(string requestType, MobileTroubleTicketPathsParameters parameters, ServiceLanguage language);
        /// <summary>
        /// Takes a string key together with the language and returns a plain List rather than a
        /// BaseListResponse.
        /// </summary>
        Task<List<AllReports>> Get330330ReportRequests(string key, ServiceLanguage language);
        Task<BaseListResponse<SubRequest1DTO>> GetSubRequest1List(MobileTroubleTicketPathsParameters parameters, ServiceLanguage language, int? clientId);
        Task<MobileCreateTCCDTO> Create330330ReportsTicket(CreateTroubleTicketRequest request, ServiceLanguage language, int? clientId, SessionTokenType deviceType);
        /// <summary>
        /// The only synchronous member of this interface; it returns the report types directly
        /// rather than as a Task.
        /// </summary>
        List<ReportTypes> Get330330ReportTypes(ServiceLanguage language);
    }
}

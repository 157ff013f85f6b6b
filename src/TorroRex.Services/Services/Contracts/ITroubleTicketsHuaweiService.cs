/*
 * A contract for creating trouble tickets, querying one by serial number, and listing them; every
 * call takes a service language, and create and list also take a client id that may be null.
 */
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models.XMLResponses.TroubleTicketServices;
using TorroRex.Entities.Enums;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface ITroubleTicketsHuaweiService
    {
        Task<TroubleTicketDetailsDTO> CreateTroubleTicket(CreateTroubleTicketRequest request, ServiceLanguage language, int? clientId);
        Task<TroubleTicketDetailsDTO> QueryTroubleTicketDetails(string serialNumber, ServiceLanguage language);
        Task<QueryTroubleTicketListDTO> QueryTroubleTicketList(QueryTroubleTicketListRequest request, ServiceLanguage language, int? clientId);
    }
}

/*
 * Creates trouble tickets for a client, reads one ticket's details and lists a client's tickets,
 * all through POST calls to the same TroubleTicketMgr endpoint with a locale picked from the
 * caller's language. Each method builds its message with HuaweiMessageBuilder and passes the
 * response's Return to ValidateReturnCode before using it. Creation and listing both call
 * QueryTroubleTicketDetails: creation polls it until the new ticket shows a serial number, and
 * listing calls it once per ticket to fill in titles. The client service and MSISDN repository
 * come from the service provider once, in the constructor, and are shared by every call.
 */
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models.XMLResponses.TroubleTicketServices;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;
using System.Linq;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace TorroRex.Services.Services
{
    public class TroubleTicketsHuaweiService : BaseHuaweiTroubleTicketsService, ITroubleTicketsHuaweiService
    {
        /// <summary>
        /// Locale strings sent with each request; SetLocale chooses between them.
        /// </summary>
        private const string EN_LOCALE = "en_US";
        private const string AR_LOCALE = "ar_SA";
        /// <summary>
        /// Title given to a listed ticket whose details come back with a null or empty title.
        /// </summary>
        private const string NO_TITLE = "No title";
        private readonly IClientService _clientService;
        private readonly IClientMsisdnRepository _clientMsisdnRepository;

        public TroubleTicketsHuaweiService(IServiceProvider serviceProvider, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, httpContextAccessor)
        {
            _clientService = serviceProvider.GetClientService();
            _clientMsisdnRepository = serviceProvider.GetClientMsisdnRepository();
        }

        /// <summary>
        /// Create a new trouble ticket for Client.
        /// </summary>
        /// <param name="request">New Trouble Ticket request.</param>
        /// <param name="language">Language of the client.</param>
        /// <param name="clientId">Id of the client performing request.</param>
        /// <returns>Details of the newly created trouble ticket.</returns>
        /// <exception cref="KSAException">ClietnID is Null</exception>
        public async Task<TroubleTicketDetailsDTO> CreateTroubleTicket(CreateTroubleTicketRequest request, ServiceLanguage language, int? clientId)
        {
            if (!clientId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.Client.ClientNotFound_20009);
            }
            // Creation needs the full client record because it goes into the message, while
            // listing only needs the phone number.
            var client = await _clientService.Get(clientId.Value);
            if (client == null) 
            {
                throw new KSAException(KSAExceptionCode.Client.ClientNotFound_20009);
            }
            var clientMsisdn = await _clientMsisdnRepository.Get(clientId.Value);
            var msisdn = clientMsisdn?.PhoneNumber;
            // A missing MSISDN row and an empty phone number both end here with the same Msisdn
            // error.
            if (string.IsNullOrEmpty(msisdn))
            {
                throw new KSAException(KSAExceptionCode.Client.Msisdn_20006);
            }

            var message = HuaweiMessageBuilder.CreateTTMessage(request, client, msisdn, language);

            var response = await SendPostRequest<CreateNewTT_Rsp, CreateNewTT_RspReturn>("csp/services/pbh/TroubleTicketMgr", message, SetLocale(language));

            ValidateReturnCode(response.Return);
            TroubleTicketDetailsDTO? result = null;
            // The details are polled up to three times, each after a 2-second wait, so a ticket
            // that never shows up costs about 6 seconds plus the three queries. The loop stops at
            // the first result with a non-empty serial number. If no attempt returns one, the
            // third result is returned as it is. An exception from a query ends the loop at once.
            for (int count = 1; count <= 3; count++)
            {
                await Task.Delay(2000);
                result = await QueryTroubleTicketDetails(response.Return.SerialNumber, language);
                if (!string.IsNullOrEmpty(result?.SerialNumber))
                {
                    break;
                }
            }
            return result ?? throw new KSAException(KSAExceptionCode.Huawei.Profile_230002);
        }

        /// <summary>
        /// Query Details of a specific trouble ticket.
        /// </summary>
        /// <param name="serialNumber">Ticket to fetch details for.</param>
        /// <param name="language">Language of the client.</param>
        /// <returns>Details of who the trouble ticket for the given serial number.</returns>
        public async Task<TroubleTicketDetailsDTO> QueryTroubleTicketDetails(string serialNumber, ServiceLanguage language)
        {
            var message = HuaweiMessageBuilder.QueryTTDetailMessage(serialNumber);

            var response = await SendPostRequest<QueryTTDetail_Rsp, QueryTTDetail_RspReturn>("csp/services/pbh/TroubleTicketMgr", message, SetLocale(language));

            ValidateReturnCode(response.Return);

            return new TroubleTicketDetailsDTO(response.Return.Message);
        }

        /// <summary>
        /// Query the List of trouble tickets for a specific client.
        /// </summary>
        /// <param name="request">Search parameters for Trouble Tickets.</param>
        /// <param name="language">Language of the client.</param>
        /// <param name="clientId">Id of the client performng the request.</param>
        /// <returns>List of trouble tickets.</returns>
        /// <exception cref="KSAException">Return code is not success.</exception>
        public async Task<QueryTroubleTicketListDTO> QueryTroubleTicketList(QueryTroubleTicketListRequest request, ServiceLanguage language, int? clientId)
        {
            if (!clientId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.Client.ClientNotFound_20009);
            }

            var clientMsisdn = await _clientMsisdnRepository.Get(clientId.Value);
            var msisdn = clientMsisdn?.PhoneNumber;
            if (string.IsNullOrEmpty(msisdn))
            {
                throw new KSAException(KSAExceptionCode.Client.Msisdn_20006);
            }

            var message = HuaweiMessageBuilder.QueryTroubleTicketListMessage(request, msisdn);

            var response = await SendPostRequest<QueryTroubleTicketList_Rsp, QueryTTList_RspReturn>("csp/services/pbh/TroubleTicketMgr", message, SetLocale(language));
            ValidateReturnCode(response.Return);

            var ttList = new QueryTroubleTicketListDTO(response.Return.Message);

            // One details query per listed ticket, all running at the same time. Task.WhenAll
            // keeps the results in the same order as the input. If any query fails, awaiting
            // WhenAll rethrows the error and the whole list call fails.
            var tickets = await Task.WhenAll(ttList.TicketDetails.Select(async ticket =>
            {
                // Each ticket object is changed in place, so the list's own entries get the
                // titles. For example, a ticket whose details title is "" ends up with "No title".
                var detail = await QueryTroubleTicketDetails(ticket.SerialNumber, language).ConfigureAwait(false);

                ticket.Title = !string.IsNullOrEmpty(detail.Title) ? detail.Title : NO_TITLE;

                return ticket;
            }));

            ttList.TicketDetails = tickets.Where(result => result != null).ToList();

            return ttList;
        }

        /// <summary>
        /// Only ServiceLanguage.En gives "en_US". Every other value, including any added later,
        /// falls back to "ar_SA".
        /// </summary>
        private static string SetLocale(ServiceLanguage language)
            => language == ServiceLanguage.En ? EN_LOCALE : AR_LOCALE;


    }
}

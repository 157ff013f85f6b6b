/*
 * Checks giveaway ticket availability and books tickets through the reseller API inherited from
 * BaseWBKService, and records each booking attempt in the Blue IDs tickets repository.
 * GetAvailableEvent combines the upstream ticket count with the stored record for the MSISDN: a
 * caller who already holds a confirmed ticket is reported as unavailable. FreeTickets posts a
 * one-ticket request, stores a row whose IsConfirmed reflects the upstream status, and returns the
 * upstream response. Both methods catch and log exceptions instead of throwing, so callers get
 * null or an empty response.
 */
using TorroRex.Entities.API.Models.WBK;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Repositories.Contracts;
using Microsoft.Extensions.Logging;
using System.Text.Json;
using System.Net.Http.Json;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;

namespace TorroRex.Services.Services
{
    public class WBKService : BaseWBKService, IWBKService
    {
        private readonly IBlueIDsTicketsRepository _blueTicketsRepository;

        private readonly IClientService _clientService;

        public WBKService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _blueTicketsRepository = serviceProvider.GetBlueIDsTicketsRepository();
            _clientService = serviceProvider.GetClientService();
        }

        /// <summary>
        /// Returns null when the availability call yields nothing or throws. Otherwise it returns a
        /// DTO whose flag is true only when more than 10 tickets remain and the stored record for
        /// the MSISDN is not confirmed.
        /// </summary>
        public async Task<EventResponseDto> GetAvailableEvent(string msisdn)
        {
            try
            {
                bool availability = false;

                EventResponse events = await SendGetAsync("api/reseller/allocation/available");

                if (events is not null)
                {
                    // The comparison is strictly above 10, so with exactly 10 tickets left the
                    // event counts as unavailable.
                    if (events.data.available_tickets > 10)
                    {
                        availability = true;
                    }
                    var blueIDs = await _blueTicketsRepository.Get(msisdn);

                    if (blueIDs is not null && blueIDs.IsConfirmed == true)
                    {
                        // IsConfirmed is true when user get free ticket before
                        availability = false;

                    }
                    EventResponseDto eventDto = new EventResponseDto(availability);

                    return eventDto;
                    }

                return null;
               
                }
            catch (Exception ex)
            {
                _logger.LogError(ex,"Error while booking a ticket");
                return null;
            }

        }

        /// <summary>
        /// Books exactly one ticket using the caller's email, name and MSISDN, then stores the
        /// attempt with the client and game ids.
        /// </summary>
        public async Task<TicketsResponse> FreeTickets(BookingTicketRequest request, int clientId, int gameId)
        {
            TicketsResponse response = new TicketsResponse();
            try
            {
                _logger.LogInformation("WBK - booking a ticket with request body: {body}", JsonSerializer.Serialize(request));
                TicketsRequest ticketRequest = new TicketsRequest()
                {
                    tickets_quantity = 1,
                    booking_source = Settings.WBK.booking_source,
                    customer = new Customer { email = request.Email, name = request.Name, phone = request.Msisdn }
                };

                 response = await SendPostAsync<TicketsRequest>(System.Net.Http.HttpMethod.Post, "api/reseller/allocation/giveaway/tickets", ticketRequest);

                await _blueTicketsRepository.Add(new BlueIDsTickets
                {
                    ClientId = clientId,
                    CreationDate = DateTime.UtcNow,
                    Email = request.Email,
                    Msisdn = request.Msisdn,
                    gameId = gameId,
                    Gender = request.Gender,
                    IsConfirmed = (response.status != "success") ? false : true,
                    NationalityId = request.NationalityId,
                    Name = request.Name
                });

                _logger.LogInformation("WBK - booking a ticket response body: {body}", JsonSerializer.Serialize(response));

                return response;
            }
            catch (Exception ex)
            {
                _logger.LogError("Error while booking a ticket with request: {request}",JsonSerializer.Serialize(request), ex.Message  );

                // A failed attempt is still stored, marked unconfirmed.
                await _blueTicketsRepository.Add(new BlueIDsTickets
                {
                    ClientId = clientId,
                    CreationDate = DateTime.UtcNow,
                    Email = request.Email,
                    Msisdn = request.Msisdn,
                    gameId = gameId,
                    Gender = request.Gender,
                    IsConfirmed = false,
                    NationalityId = request.NationalityId,
                    Name = request.Name
                });
            }

            // Reached only after the catch. If the post itself threw, this is the empty
            // TicketsResponse created at the start.
            return response;

        }
    }
}

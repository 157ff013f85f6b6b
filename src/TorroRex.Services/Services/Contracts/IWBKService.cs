/*
 * A contract for finding the event open to a mobile number and for booking free tickets for a
 * client in a given game.
 */
using TorroRex.Entities.API.Models.WBK;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using System.Text.Json;
using System.Net.Http.Json;
using TorroRex.Common.Exceptions;

namespace TorroRex.Services.Services.Contracts
{
    public interface IWBKService
    {
        Task<EventResponseDto> GetAvailableEvent(string msisdn);
        Task<TicketsResponse> FreeTickets(BookingTicketRequest request, int clientId, int gameId);
    }
}

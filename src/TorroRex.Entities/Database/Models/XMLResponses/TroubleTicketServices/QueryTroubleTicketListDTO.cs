/*
 * Turns a trouble ticket list into its total count and one detail DTO per ticket.
 */
using System.Collections.Generic;
using System.Linq;

namespace TorroRex.Entities.Database.Models.XMLResponses.TroubleTicketServices
{
    public class QueryTroubleTicketListDTO
    {
        public int TotalCount { get; set; }
        public List<TroubleTicketDetailsDTO> TicketDetails { get; set; }

        public QueryTroubleTicketListDTO(TroubleTicketList list)
        {
            TotalCount = list?.TotalCount ?? 0;
            // A null list or a null TTInfo gives an empty list rather than null.
            TicketDetails = list?.TTInfo?.Select(t => new TroubleTicketDetailsDTO(t)).ToList() ?? new List<TroubleTicketDetailsDTO>();
        }
    }
}

/*
 * A ticket list in which TotalCount is a separate field, not derived from the TTInfo entries.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.XMLResponses.TroubleTicketServices
{
    public class TroubleTicketList
    {
        public int TotalCount { get; set; }
        public List<TroubleTicketInfo> TTInfo { get; set; }
    }
}

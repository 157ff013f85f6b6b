/*
 * Trouble ticket result header, whose code and description are both strings.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.Common.TroubleTickets
{
    public class TroubleTicketResponseHeader
    {
        public string ResultCode { get; set; }
        public string ResultDesc { get; set; }
    }
}

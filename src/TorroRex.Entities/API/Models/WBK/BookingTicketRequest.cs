/*
 * Input for booking a ticket: the customer's email, name, Msisdn, gender and nationality id, all
 * strings.
 */
namespace TorroRex.Entities.API.Models.WBK
{
    public class BookingTicketRequest
    {
        public string Email { get; set; }
        public string Name { get; set; }
        public string Msisdn { get; set; }
        public string Gender { get; set; }
        public string NationalityId { get; set; }
    }
}

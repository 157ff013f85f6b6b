/*
 * A client summary: id, names, both e-mails, active phone number and status, with no behaviour of
 * its own.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class ClientInfo
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string CommunicationEmail { get; set; }
        public string ActivePhoneNumber { get; set; }
        public ClientStatus Status { get; set; }
    }
}

/*
 * Client profile snapshot with English and Arabic names, two email fields, nationality, status,
 * phone number, SIM type and the last two PIN digits.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class ClientProfileInfo
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FirstNameAR { get; set; }
        public string LastNameAR { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// LightClientProfile uses this value instead of Email whenever it holds anything other
        /// than null, empty text or whitespace.
        /// </summary>
        public string CommunicationEmail { get; set; }
        public int? Nationality { get; set; }
        public string NationalityId { get; set; }
        public ClientStatus Status { get; set; }
        public string RdbPhoneNumber { get; set; }
        public SimType? ClientMsisdnSimType { get; set; }
        public int? LatestSIMOrder { get; set; }
        public string SecurityPINLastTwoDigits { get; set; }
    }
}

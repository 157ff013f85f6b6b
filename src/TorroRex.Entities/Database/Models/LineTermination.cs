/*
 * Line termination request for a client's number, with an optional reason, status, termination
 * type, request date and modified date.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class LineTermination
    {
        public int Id { get; set; }
        public int clientId { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Nullable, so a request can be stored without a reason.
        /// </summary>
        public int? Reason { get; set; }
        public TorroRex.Entities.Enums.LineTerminationStatus Status { get; set; }
        public TorroRex.Entities.Enums.LineTerminationType TerminationType { get; set; }
        public DateTime RequestDate { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}

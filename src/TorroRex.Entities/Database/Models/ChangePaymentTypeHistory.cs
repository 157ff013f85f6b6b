/*
 * Logs a number's move from an old offering to a new one, with the time it was added.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class ChangePaymentTypeHistory
    {
        public int Id { get; set; }
        public string PhoneNumber { get; set; }
        public string OldOfferingId { get; set; }
        public string NewOfferingId { get; set; }
        public DateTime AddedDate { get; set; }
    }
}

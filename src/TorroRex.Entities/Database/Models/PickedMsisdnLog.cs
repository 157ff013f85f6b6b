/*
 * Logs an MSISDN against a client with its number tier, an IsPick flag, a hash value, the creator,
 * the creation time and an optional modified time.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class PickedMsisdnLog
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public string Msisdn { get; set; }
        public TorroRex.Entities.Enums.NumberTiers NumberTier { get; set; }
        public bool IsPick { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public string HashValue { get; set; }
    }
}

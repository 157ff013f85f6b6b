/*
 * Stores a client's PIN with its last two digits, a retry counter and lock state. The
 * three-argument constructor sets the client, PIN and last two digits and stamps the UTC creation
 * time. RetryCount starts at zero, IsLocked starts false, and both dates start null.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class SecurityPIN
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public string PIN { get; set; }
        public string LastTwoDigits { get; set; }
        public int RetryCount { get; set; }
        public bool IsLocked { get; set; }
        public DateTime? LastLockDate { get; set; }
        public DateTime AddedDate { get; set; }
        public DateTime? ModifiedDate { get; set; }

        public SecurityPIN()
        {
        }

        public SecurityPIN(int clientId, string pin, string lastTwoDigits)
        {
            ClientId = clientId;
            PIN = pin;
            LastTwoDigits = lastTwoDigits;
            AddedDate = DateTime.UtcNow;
        }
    }
}

/*
 * Stores a passcode issued to a phone number, with request and expiry times, a status and a
 * WasUsed flag.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database
{
    public class EarlyAccessCode
    {
        public int Id { get; set; }
        public string PhoneNumber { get; set; }
        public string Passcode { get; set; }
        public DateTime ExpiryDate { get; set; }
        public DateTime RequestedDate { get; set; }
        public EarlyAccessCodeStatus Status { get; set; }
        public bool WasUsed { get; set; }
    }
}

using System;

namespace TorroRex.Entities.Database
{
    public class EarlyAccessCode
    {
        public string PhoneNumber { get; set; }
        public DateTime ExpiryDate { get; set; }
        public DateTime RequestedDate { get; set; }
        public string Status { get; set; }
        public string Passcode { get; set; }
        public string WasUsed { get; set; }
    }
}

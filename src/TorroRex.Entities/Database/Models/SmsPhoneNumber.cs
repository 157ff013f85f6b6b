/*
 * A phone number with a serial number, a timestamp and the sent SMS status recorded for it.
 */
using System;
using TorroRex.Common.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class SmsPhoneNumber
    {
        public int Id { get; set; }
        public string SerialNumber { get; set; }
        public string PhoneNumber { get; set; }
        public DateTime Timestamp { get; set; }
        public SentSmsStatus Status { get; set; }
    }
}

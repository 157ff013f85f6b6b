/*
 * An SMS record holding a destination, a message body and a timestamp.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class SmsMessage
    {
        public int Id { get; set; }
        public string Destination { get; set; }
        public string MessageBody { get; set; }
        public DateTime Timestamp { get; set; }
    }
}

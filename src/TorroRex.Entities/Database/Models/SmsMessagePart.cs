/*
 * One part of an SMS, linked to its whole message by WholeMessageId, with its own message id and
 * SMPP state.
 */
using TorroRex.Common.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class SmsMessagePart
    {
        public int Id { get; set; }
        public int WholeMessageId { get; set; }
        public string MessageId { get; set; }
        public SmppMessageState Status { get; set; }
    }
}

// Stand-in for the Inetlab.SMPP library (not served by any registry here): the PDUs the project reads and writes.
using Inetlab.SMPP.Common;

namespace Inetlab.SMPP.PDU
{
    /// <summary>
    /// PduHeader keeps only the status and sequence number, while an SMPP header, which the
    /// library's header models, also carries the command length and command id. These PDU classes
    /// are bare property bags that never encode or decode a PDU, unlike the library's.
    /// </summary>
    public class PduHeader
    {
        public CommandStatus Status { get; set; }
        public uint Sequence { get; set; }
    }

    public class BindResp
    {
        public PduHeader Header { get; } = new PduHeader();
    }

    public class SubmitSm
    {
        public PduHeader Header { get; } = new PduHeader();
        public string SourceAddress { get; set; }
        public string DestinationAddress { get; set; }
        public DataCodings DataCoding { get; set; }
        public SMSCDeliveryReceipt DeliveryReceipt { get; set; }
        public string Text { get; set; }
    }

    public class SubmitSmResp
    {
        public PduHeader Header { get; } = new PduHeader();
        public string MessageId { get; set; }
    }

    public class Receipt
    {
        public string MessageId { get; set; }
        public MessageState State { get; set; }
    }

    public class DeliverSm
    {
        public MessageTypes MessageType { get; set; }
        public Receipt Receipt { get; set; }
    }
}

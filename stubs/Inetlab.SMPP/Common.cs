// Stand-in for the Inetlab.SMPP library (not served by any registry here): the enums the project uses.
namespace Inetlab.SMPP.Common
{
    public enum ConnectionMode
    {
        Transmitter,
        Receiver,
        Transceiver
    }

    public enum ConnectionStatus
    {
        Closed,
        Open,
        Bound
    }

    /// <summary>
    /// Only five SMPP command statuses are declared, at the values the SMPP standard gives them;
    /// the library's enum names the whole set of standard status codes.
    /// </summary>
    public enum CommandStatus
    {
        ESME_ROK = 0,
        ESME_RINVMSGLEN = 1,
        ESME_RSYSERR = 8,
        ESME_RBINDFAIL = 13,
        ESME_RINVDSTADR = 11
    }

    public enum DataCodings
    {
        Default = 0,
        UCS2 = 8
    }

    public enum SMSCDeliveryReceipt
    {
        NotRequested = 0,
        SuccessOrFailure = 1,
        FailureOnly = 2
    }

    public enum MessageTypes
    {
        Default = 0,
        SMSCDeliveryReceipt = 4
    }

    public enum MessageState
    {
        Scheduled,
        Enroute,
        DeliveredToTerminal,
        Expired,
        Deleted,
        NotDeliveredToTerminal,
        Accepted,
        Unknown,
        Undeliverable
    }
}

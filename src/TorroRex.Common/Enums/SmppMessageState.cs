namespace TorroRex.Common.Enums
{
    public enum SmppMessageState
    {
        DeliveredToTerminal,
        Scheduled,
        Enroute,
        NotDeliveredToTerminal,
        Undeliverable,
        Expired,
        Deleted,
        Accepted,
        Unknown
    }
}

/*
 * Nine states numbered 0 to 8 in declaration order; Scheduled is the default.
 */
namespace TorroRex.Common.Enums
{
    public enum SmppMessageState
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

/*
 * Three states numbered 0 to 2 in order; Submitted is the default.
 */
namespace TorroRex.Common.Enums
{
    public enum SentSmsStatus
    {
        Submitted,
        Sent,
        Delivered
    }
}

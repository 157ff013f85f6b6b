/*
 * Value-added services fixed at 1 to 4; zero names no service.
 */
namespace TorroRex.Entities.Enums
{
    public enum ValueAddedType
    {
        VoiceMail = 1,
        CallWaiting = 2,
        CallForwarding = 3,
        MissedCallNotification = 4
    }
}

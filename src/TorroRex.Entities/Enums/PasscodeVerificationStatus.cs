/*
 * Passcode results 0 to 2; INVALID is the default, 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum PasscodeVerificationStatus
    {
        INVALID,
        VALID,
        EXPIRED
    }
}

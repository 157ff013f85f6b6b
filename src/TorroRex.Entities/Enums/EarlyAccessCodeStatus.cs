/*
 * Early access code states 0 to 2; PENDING is the default, 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum EarlyAccessCodeStatus
    {
        PENDING,
        ACTIVE,
        INACTIVE
    }
}

/*
 * Plan change direction: Upgrade is 0, the default, Downgrade is 1.
 */
namespace TorroRex.Entities.Enums
{
    public enum ChangePlanStatus
    {
        Upgrade,
        Downgrade
    }
}

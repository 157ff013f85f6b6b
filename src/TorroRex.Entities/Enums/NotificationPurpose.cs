/*
 * One notification purpose, NewBenefit, which is 0 and so the default.
 */
namespace TorroRex.Entities.Enums
{
    public enum NotificationPurpose
    {
        NewBenefit
    }
}

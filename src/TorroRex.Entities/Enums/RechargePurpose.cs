/*
 * Purpose of a recharge: Recharge is 0, Subscription is 1.
 */
namespace TorroRex.Entities.Enums
{
    public enum RechargePurpose
    {
        Recharge,
        Subscription
    }
}

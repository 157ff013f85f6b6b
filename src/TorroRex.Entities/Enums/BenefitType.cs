/*
 * Five benefit kinds numbered 0 to 4 in their declared order.
 */
namespace TorroRex.Entities.Enums
{
    public enum BenefitType
    {
        IN_APP_Games,
        RANDOM_PARTICIPANT,
        FIRST_PARTICIPANT,
        LIMITED,
        WIRELESS_RECHARGE
    }
}

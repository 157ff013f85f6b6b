/*
 * Kinds of balance an adjustment can target, numbered from 0 in order; MainBalance is the default.
 */
namespace TorroRex.Entities.Enums
{
    public enum AdjustmentBalanceType
    {
        MainBalance,
        BonusBalance,
        Balance,
        InitialBalance,
        FreeUnit,
        RefundToUsedBalance,
        FIRST_BALANCE,
        ChargedByCash,
        SubscriptionWithoutVAT,
        AirTimeBalance
    }
}

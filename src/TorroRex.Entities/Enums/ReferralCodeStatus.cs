namespace TorroRex.Entities.Enums
{
    public enum ReferralCodeStatus
    {
        Submitted,
        Active,
        Cancelled,
        Success,
        USED_FOR_DISCOUNT,
        APPLIED,
        BonusEarned,
        Used,
        Paid
    }
}

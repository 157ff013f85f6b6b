namespace TorroRex.Entities.Enums
{
    public enum ReferralCodeStatus
    {
        Reserved = 1,
        Paid = 2,
        Submitted,
        Active,
        Cancelled,
        Success,
        USED_FOR_DISCOUNT,
        APPLIED,
        BonusEarned,
        Used
    }
}

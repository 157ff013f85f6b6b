namespace TorroRex.Entities.Enums
{
    // The parts name each state of a referral log in several ways: one value. Active: applied to a number;
    // Reserved: used on an order; Paid: the order paid; Success: the line activated or ported, the referrer's bonus earned.
    public enum ReferralCodeStatus
    {
        Reserved = 1,
        Paid = 2,
        Active = 4,
        Cancelled = 5,
        Success = 6,
        Submitted = Paid,
        APPLIED = Paid,
        USED_FOR_DISCOUNT = Success,
        BonusEarned = Success,
        Used = Reserved
    }
}

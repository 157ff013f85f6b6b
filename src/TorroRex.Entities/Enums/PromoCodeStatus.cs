namespace TorroRex.Entities.Enums
{
    // Read on referral logs: the code of a paid order.
    public enum PromoCodeStatus
    {
        /// <summary>
        /// Shares the number of ReferralCodeStatus.APPLIED, so a cast between the two keeps
        /// Applied.
        /// </summary>
        Applied = (int)ReferralCodeStatus.APPLIED
    }
}

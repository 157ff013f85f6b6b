namespace TorroRex.Entities.Enums
{
    // The state a code's log has once the code is used on an order, as the checkout reads it.
    public enum SalesCampaignActivityType
    {
        ReferralCode = (int)ReferralCodeStatus.Reserved,
        AcquisitionPromoCode = (int)AcquisitionPromoCodeStatus.Reserved
    }
}

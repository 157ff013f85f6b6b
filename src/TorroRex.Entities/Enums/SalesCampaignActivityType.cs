namespace TorroRex.Entities.Enums
{
    public enum SalesCampaignActivityType
    {
        ReferralCode = 1,
        AcquisitionPromoCode = 2
    }
}

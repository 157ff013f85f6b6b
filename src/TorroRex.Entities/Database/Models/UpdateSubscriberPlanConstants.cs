namespace TorroRex.Entities.Database.Models
{
    // Dates (BSS format yyyyMMddHHmmss) a client's current plan takes when the BSS returns no free unit for it.
    public static class UpdateSubscriberPlanConstants
    {
        public static class SharedBenefits
        {
            public const string OldEffectiveDate = "20000101000000";
            public const string OldExpiryDate = "20370101000000";
        }
    }
}

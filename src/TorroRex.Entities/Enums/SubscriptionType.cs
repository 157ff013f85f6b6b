namespace TorroRex.Entities.Enums
{
    // EligibilityService reads the type sent back as a PaymentType: the same numbers.
    public enum SubscriptionType
    {
        /// <summary>
        /// Values follow PaymentType, so renumbering PaymentType renumbers these too.
        /// </summary>
        Prepaid = (int)PaymentType.Prepaid,
        Postpaid = (int)PaymentType.Postpaid
    }
}

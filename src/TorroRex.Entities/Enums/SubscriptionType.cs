namespace TorroRex.Entities.Enums
{
    public enum SubscriptionType
    {
        Prepaid = 5,
        Postpaid = 11
    }
}

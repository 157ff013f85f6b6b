namespace TorroRex.Entities.Enums
{
    public enum PickupType
    {
        NextDayDelivery,
        SelfCollection
    }
}

namespace TorroRex.Entities.Enums
{
    public enum OfferingStatus
    {
        Promotion = 0,
        Retention = 1,
        Active = 2,
        Start = 3
    }
}

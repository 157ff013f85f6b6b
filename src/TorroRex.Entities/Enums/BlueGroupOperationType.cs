namespace TorroRex.Entities.Enums
{
    public enum BlueGroupOperationType
    {
        Subscription,
        Cancellation
    }
}

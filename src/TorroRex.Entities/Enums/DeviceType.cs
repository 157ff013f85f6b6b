namespace TorroRex.Entities.Enums
{
    public enum DeviceType
    {
        Android = 0,
        IOS = 1
    }
}

namespace TorroRex.Entities.Enums
{
    public enum DeviceType
    {
    }
}

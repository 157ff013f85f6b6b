/*
 * Android is 0 and IOS 1, unlike DeviceType's numbering of them.
 */
namespace TorroRex.Entities.Enums
{
    public enum ClientOperatingSystem
    {
        Android,
        IOS
    }
}

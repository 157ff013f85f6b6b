/*
 * Device types fixed at 1 and 2: IOS 1, Android 2; none is zero.
 */
namespace TorroRex.Entities.Enums
{
    public enum DeviceType
    {
        IOS = 1,
        Android = 2
    }
}

/*
 * Origin kinds fixed at 0 to 2; Primary is the default.
 */
namespace TorroRex.Entities.Enums
{
    public enum OriginType
    {
        Primary = 0,
        Secondary = 1,
        Addon = 2
    }
}

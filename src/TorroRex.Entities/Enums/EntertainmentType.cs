/*
 * Entertainment kinds fixed at 1 to 3, so zero names no member.
 */
namespace TorroRex.Entities.Enums
{
    public enum EntertainmentType
    {
        Games = 1,
        Music = 2,
        Video = 3
    }
}

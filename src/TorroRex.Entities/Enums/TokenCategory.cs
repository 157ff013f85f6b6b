/*
 * One token category, HAWADD, which is 0 and so the default.
 */
namespace TorroRex.Entities.Enums
{
    public enum TokenCategory
    {
        HAWADD
    }
}

/*
 * A static class declaring no members; it can't be instantiated.
 */
namespace TorroRex.Entities.Enums.Customer
{
    public static class T2Enum
    {
    }
}

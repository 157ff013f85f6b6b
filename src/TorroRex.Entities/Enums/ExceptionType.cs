/*
 * One exception kind, Unknown, which is 0 and so the default.
 */
namespace TorroRex.Entities.Enums
{
    public enum ExceptionType
    {
        Unknown
    }
}

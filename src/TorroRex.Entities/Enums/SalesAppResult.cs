/*
 * Results fixed at 1 and 2; zero names no result.
 */
namespace TorroRex.Entities.Enums
{
    public enum SalesAppResult
    {
        Complete = 1,
        Failed = 2
    }
}

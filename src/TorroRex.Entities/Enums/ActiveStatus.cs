/*
 * Active is 0, the default, and Inactive is 1.
 */
namespace TorroRex.Entities.Enums
{
    public enum ActiveStatus
    {
        Active,
        Inactive
    }
}

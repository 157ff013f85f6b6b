/*
 * A single status fixed at 4, Deactive; other numbers have no name.
 */
namespace TorroRex.Entities.Enums
{
    public enum HuaweiSubStatus
    {
        Deactive = 4
    }
}

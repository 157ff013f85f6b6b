/*
 * Increase is 1 and Decrease is 2, so 0 names neither.
 */
namespace TorroRex.Entities.Enums
{
    public enum AdjustmentType
    {
        Increase = 1,
        Decrease = 2
    }
}

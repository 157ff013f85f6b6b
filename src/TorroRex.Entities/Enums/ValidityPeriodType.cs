/*
 * One validity period kind, Day, which is 0 and so the default.
 */
namespace TorroRex.Entities.Enums
{
    public enum ValidityPeriodType
    {
        Day
    }
}

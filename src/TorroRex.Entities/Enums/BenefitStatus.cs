/*
 * Benefit status where Inactive is 0, so the default value is Inactive.
 */
namespace TorroRex.Entities.Enums
{
    public enum BenefitStatus
    {
        Inactive,
        Active
    }
}

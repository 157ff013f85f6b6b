/*
 * Twelve plan kinds numbered 0 to 11 by position; Family is the default 0.
 */
namespace TorroRex.Entities.Enums.Plan
{
    public enum PlanType
    {
        Family,
        Roaming,
        SecondaryPlan,
        PrimaryPlan,
        SecondaryBlueProduct,
        OnNet,
        OffNet,
        Cross,
        Data,
        BTL,
        Secondary,
        ToString
    }
}

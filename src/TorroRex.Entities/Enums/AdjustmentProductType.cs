/*
 * Product kinds for an adjustment: Gigagoins is 0 and Benefit is 1.
 */
namespace TorroRex.Entities.Enums
{
    public enum AdjustmentProductType
    {
        Gigagoins,
        Benefit
    }
}

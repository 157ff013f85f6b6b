/*
 * HyperPay entity kinds fixed at 0 to 2; Web is the default.
 */
namespace TorroRex.Entities.Enums
{
    public enum HyperPayEntityType
    {
        Web = 0,
        ApplePay = 1,
        RECURRING_MADA = 2
    }
}

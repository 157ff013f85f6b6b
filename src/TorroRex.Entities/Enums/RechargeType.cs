/*
 * Recharge kinds fixed at 1 to 8, so zero, the default, names no member.
 */
namespace TorroRex.Entities.Enums
{
    public enum RechargeType
    {
        Recharge = 1,
        Online = 2,
        ERecharge = 3,
        Payment = 4,
        Forward = 5,
        FIXED = 6,
        BBuSkyData = 7,
        Forward_Query = 8
    }
}

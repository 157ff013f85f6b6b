/*
 * Recharge parties fixed at 1 to 5; zero names no party.
 */
namespace TorroRex.Entities.Enums
{
    public enum RechargeParty
    {
        Customer = 1,
        Client = 2,
        Individual = 3,
        SELF = 4,
        Hala = 5
    }
}

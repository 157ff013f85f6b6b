/*
 * Five kinds of bought item, numbered 0 to 4; SIM is 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum BoughtItemEnum
    {
        SIM,
        ExtraSIM,
        BlueJunior,
        SimReplacement,
        RechargeAmount
    }
}

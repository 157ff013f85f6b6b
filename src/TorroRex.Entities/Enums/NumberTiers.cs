/*
 * Seventeen number tiers numbered 0 to 16 by position, so WildPlatinum, not None (which is 8), is
 * the default.
 */
namespace TorroRex.Entities.Enums
{
    public enum NumberTiers
    {
        WildPlatinum,
        Free,
        Platinum,
        Diamond,
        Bronze,
        Gold,
        Silver,
        Economy,
        None,
        Standard,
        All,
        NormalType,
        International,
        Lucky,
        Custom,
        Special,
        N4
    }
}

/*
 * Seven eligibility kinds numbered 0 to 6; None is the default, 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum Eligibility
    {
        None,
        Semati,
        Both,
        Hybrid,
        MultiSim,
        Family,
        Individual
    }
}

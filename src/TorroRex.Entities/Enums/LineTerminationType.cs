/*
 * Termination kinds numbered 0 to 2; ExtraSim is the default, 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum LineTerminationType
    {
        ExtraSim,
        Consumer,
        Business
    }
}

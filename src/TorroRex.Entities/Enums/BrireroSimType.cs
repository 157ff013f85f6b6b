/*
 * Three SIM kinds numbered 0 to 2; ESIM is the default, 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum BrireroSimType
    {
        ESIM,
        Green,
        Blue
    }
}

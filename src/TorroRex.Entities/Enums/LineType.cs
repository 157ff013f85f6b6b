/*
 * Line kinds: Voice is 0, the default, and Data is 1.
 */
namespace TorroRex.Entities.Enums
{
    public enum LineType
    {
        Voice,
        Data
    }
}

/*
 * Orientation fixed at 1 or 2; zero names no orientation.
 */
namespace TorroRex.Entities.Enums
{
    public enum OrientationType
    {
        Portrait = 1,
        Landscape = 2
    }
}

/*
 * Two values: Male is 0, the default, and Female is 1.
 */
namespace TorroRex.Entities.Enums
{
    public enum Gender
    {
        Male,
        Female
    }
}

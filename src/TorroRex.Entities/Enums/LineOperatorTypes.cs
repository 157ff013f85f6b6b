/*
 * Line operations fixed at 1 to 3; zero names no operation.
 */
namespace TorroRex.Entities.Enums
{
    public enum LineOperatorTypes
    {
        Add = 1,
        Edit = 2,
        Delete = 3
    }
}

/*
 * Person types with the fixed values 4 for visitor and 5 for pilgrim.
 */
namespace TorroRex.Entities.Enums.AbsherSettings
{
    public enum AbsherPersonType
    {
        Visitor = 4,
        Pilgrim = 5
    }
}

/*
 * Operations fixed at 1 to 3; Delete is 2 here, 3 in LineOperatorTypes.
 */
namespace TorroRex.Entities.Enums
{
    public enum OperateType
    {
        Add = 1,
        Delete = 2,
        Modify = 3
    }
}

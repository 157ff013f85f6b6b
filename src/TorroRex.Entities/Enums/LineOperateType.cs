/*
 * Deactivate is 0 and Activate 1, so the default value is Deactivate.
 */
namespace TorroRex.Entities.Enums
{
    public enum LineOperateType
    {
        Deactivate,
        Activate
    }
}

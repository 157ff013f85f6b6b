/*
 * Three Android types numbered 0 to 2 by position; Default is 2.
 */
namespace TorroRex.Entities.Enums
{
    public enum AndroidType
    {
        Google,
        Huawei,
        Default
    }
}

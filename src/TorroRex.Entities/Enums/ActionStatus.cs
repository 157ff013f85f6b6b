/*
 * Two actions with implicit numbering: Share is 0 and Update is 1.
 */
namespace TorroRex.Entities.Enums
{
    public enum ActionStatus
    {
        Share,
        Update
    }
}

/*
 * Note states 0 to 3; Active, not Pending, is the default.
 */
namespace TorroRex.Entities.Enums
{
    public enum PromissoryNoteStatus
    {
        Active,
        UserSuccess,
        Pending,
        Cancelled
    }
}

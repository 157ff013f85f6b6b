/*
 * Two outcomes of a request: MATCHED is 0 and NOT_MATCHED is 1.
 */
namespace TorroRex.Entities.Enums.AbsherSettings
{
    public enum AbsherRequestStatus
    {
        MATCHED,
        NOT_MATCHED
    }
}

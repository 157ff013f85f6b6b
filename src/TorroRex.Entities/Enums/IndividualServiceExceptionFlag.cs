/*
 * Nine flags numbered 0 to 8 by position; Individual, not None, is the default 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum IndividualServiceExceptionFlag
    {
        Individual,
        None,
        PortinSemati,
        PortInHuawei,
        Success,
        SucessWithPendingEvent,
        CRMCheck,
        ActivateClient,
        eSIM
    }
}

/*
 * Seven admin claim kinds, numbered from zero by position; CaseManagement is 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum AdminClaimType
    {
        CaseManagement,
        AdminWrite,
        AdminView,
        ClientWrite,
        ClientView,
        ConsumptionWrite,
        ConsumptionView
    }
}

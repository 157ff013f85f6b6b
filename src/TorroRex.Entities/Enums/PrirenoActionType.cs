/*
 * Eight action kinds numbered 0 to 7; Add is the default, Deactivate is 7.
 */
namespace TorroRex.Entities.Enums
{
    public enum PrirenoActionType
    {
        Add,
        Remove,
        Change,
        NotHandled,
        ChangeOffering,
        ActivateOffering,
        DeactivateOffering,
        Deactivate
    }
}

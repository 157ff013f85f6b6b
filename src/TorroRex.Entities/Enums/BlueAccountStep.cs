/*
 * Blue account steps numbered 0 to 10 by position: Completed is 5, and CancelRequest and the
 * canceled steps follow from 6.
 */
namespace TorroRex.Entities.Enums
{
    public enum BlueAccountStep
    {
        OrderActivated,
        AccountCreated,
        GroupCreated,
        PaymentRelationCreated,
        BenifitSharedCreated,
        Completed,
        CancelRequest,
        BenifitSharedCanceled,
        PaymentRelationCanceled,
        GroupCanceled,
        JUNIOR_E_SIM_REVIEW
    }
}

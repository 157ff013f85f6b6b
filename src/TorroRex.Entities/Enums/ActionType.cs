/*
 * Kinds of customer action, numbered from 0 in declaration order, so inserting a member renumbers
 * every one after it; the eligibility request carries one of them.
 */
namespace TorroRex.Entities.Enums
{
    public enum ActionType
    {
        New,
        Registration,
        Login,
        Register,
        PurchaseMicroPromotion,
        ForgotPassword,
        ChangePhoneNumber,
        RequestToBeAnAdd,
        TransferBalance,
        ShareBenefit,
        ChangePaymentType,
        AddAutoPayment,
        ListenToCall,
        Terminate,
        ChangeStatus,
        TacTransfer,
        ReactivateNo,
        Gift,
        Change
    }
}

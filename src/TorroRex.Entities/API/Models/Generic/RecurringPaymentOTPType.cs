/*
 * Variants of a recurring-payment OTP: with or without both dates, with or without an amount, or
 * removing the payment.
 */
namespace TorroRex.Entities.API.Models.Generic
{
    public enum RecurringPaymentOTPType
    {
        BothDatesWithAmount,
        NoDateswithAmmount,
        BothDatesNoAmmount,
        NoDatesNoAmmount,
        RemovePayment
    }
}

/*
 * One payment method, SharedVoucher, fixed at 1; zero names none.
 */
namespace TorroRex.Entities.Enums
{
    public enum PaymentMethod
    {
        SharedVoucher = 1
    }
}

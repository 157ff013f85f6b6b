/*
 * Five OTP kinds numbered 0 to 4; ConfirmSimPurchase is the default.
 */
namespace TorroRex.Entities.Enums
{
    public enum OTPType
    {
        ConfirmSimPurchase,
        Login,
        UpdatePassword,
        Email,
        SMS
    }
}

/*
 * Payment systems, where Hyperpay is another name for HyperPay, value 1.
 */
namespace TorroRex.Entities.Enums
{
    public enum PaymentSystemType
    {
        Payfort = 0,
        HyperPay = 1,
        Hyperpay = HyperPay,
        Prepaid = 2
    }
}

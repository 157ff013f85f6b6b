/*
 * An enum with no members, so any value of it is unnamed.
 */
namespace TorroRex.Entities.Enums
{
    public enum PaymentPayType
    {
    }
}

/*
 * Payment relation operations: Create is 0, the default, and Remove is 1.
 */
namespace TorroRex.Entities.Enums
{
    public enum BluePaymentRelationOperationType
    {
        Create,
        Remove
    }
}

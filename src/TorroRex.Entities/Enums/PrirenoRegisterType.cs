/*
 * Register kinds 0 to 2; Automatic is the default, 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum PrirenoRegisterType
    {
        Automatic,
        Manual,
        ActiveByCustomers
    }
}

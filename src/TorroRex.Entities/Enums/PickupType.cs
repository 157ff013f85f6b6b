/*
 * Ways an order is handed over, numbered from 0 in declaration order; each spelling is its own
 * value, not an alias.
 */
namespace TorroRex.Entities.Enums
{
    public enum PickupType
    {
        Delivery,
        VoucherCode,
        Pickup,
        eSIM,
        Store,
        Schedule_Delivery,
        HomeDelivery,
        PickupFromStore,
        ShippingAddress,
        StorePickup,
        ESimATMDelivery,
        Home,
        NoDelivery,
        ServiceCenters,
        NextDayDelivery,
        SelfCollection
    }
}

/*
 * Client states numbered from 0 in declaration order; names that differ only in case, such as
 * ACTIVE and Active, are separate values.
 */
namespace TorroRex.Entities.Enums
{
    public enum ClientStatus
    {
        ACTIVE,
        SUSPENDED,
        Active,
        PartiallyActive,
        Registered,
        Terminated,
        OnSIMReplacement,
        EContractRequested,
        OtpVerified,
        OtpRequested,
        MobileNumberPorting,
        ESimAtmDelivery,
        SimDeliveryRequested,
        HasOrder,
        Completed,
        GracePeriod,
        posponed_activation
    }
}

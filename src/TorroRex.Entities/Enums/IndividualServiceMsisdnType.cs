/*
 * Number kinds fixed at 0 to 3; Prepaid is the default, 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum IndividualServiceMsisdnType
    {
        Prepaid = 0,
        Postpaid = 1,
        PostpaidData = 2,
        Corporate = 3
    }
}

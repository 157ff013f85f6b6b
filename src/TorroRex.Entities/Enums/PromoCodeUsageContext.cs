/*
 * Flags in which Both, 3, is Acquisition, 1, combined with Offers, 2.
 */
using System;

namespace TorroRex.Entities.Enums
{
    [Flags]
    public enum PromoCodeUsageContext
    {
        Acquisition = 1,
        Offers = 2,
        Both = 3
    }
}

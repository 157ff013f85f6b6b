using TorroRex.Common.Configuration;

namespace TorroRex
{
    public static class SyneRenMobile
    {
        public static HuaweiTroubleTicketsSettings HuaweiTroubleTickets => ConfigurationSettings.Current.HuaweiTroubleTickets;
    }
}

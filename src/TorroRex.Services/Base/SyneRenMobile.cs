using TorroRex.Common.Configuration;

namespace TorroRex.Services.Base
{
    // The settings of outside systems as the base services read them, from the settings the program was composed with.
    public static partial class SyneRenMobile
    {
        public static OTOSettings OTO => ConfigurationSettings.Current.OTO;
        public static HuaweiTroubleTicketsSettings HuaweiTroubleTickets => ConfigurationSettings.Current.HuaweiTroubleTickets;
    }
}

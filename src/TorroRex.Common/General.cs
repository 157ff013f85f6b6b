using TorroRex.Common.Configuration;

namespace TorroRex.Common
{
    public static class General
    {
        public static bool EnableLogOutgoingRequestsAndResponses => ConfigurationSettings.Current.General.EnableLogOutgoingRequestsAndResponses;
    }
}

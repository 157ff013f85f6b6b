/*
 * Exposes the new-pool settings as static properties. They read ConfigurationSettings.Current on
 * every access, so they reflect whatever object Current returns at that moment.
 */
using TorroRex.Common.Configuration;

namespace TorroRex.Shared.ConfigModels
{
    public static class HuaweiNewPool
    {
        private static HuaweiNewPoolSettings Settings => ConfigurationSettings.Current.HuaweiNewPool;

        public static bool UseNewPool => Settings.UseNewPool;
        public static string Channel => Settings.Channel;
        public static string AccessUser => Settings.AccessUser;
        public static string OperatorId => Settings.OperatorId;
    }
}

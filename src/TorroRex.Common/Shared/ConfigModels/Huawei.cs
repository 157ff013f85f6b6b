using TorroRex.Common.Configuration;

namespace TorroRex.Shared.ConfigModels
{
    public static class Huawei
    {
        private static HuaweiSettings Settings => ConfigurationSettings.Current.Huawei;

        public static int? Version => Settings.Version;
        public static string Channel => Settings.Channel;
        public static string PartnerId => Settings.PartnerId;
        public static string AccessUser => Settings.AccessUser;
        public static string AccessPassword => Settings.AccessPassword;
        public static string BlueAccessPassword => Settings.BlueAccessPassword;
        public static string HuaweiQueryNumberPool => Settings.HuaweiQueryNumberPool;
        public static string ArServicesContractName => Settings.ArServicesContractName;
        public static string ArServicesURL => Settings.ArServicesURL;
    }
}

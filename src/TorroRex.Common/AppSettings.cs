/*
 * Static shortcuts to two sections of ConfigurationSettings.Current, re-read on every access.
 */
using TorroRex.Common.Configuration;

namespace TorroRex.Common
{
    public static class AppSettings
    {
        public static GeneralSettings General => ConfigurationSettings.Current.General;

        public static HuaweiSettings Huawei => ConfigurationSettings.Current.Huawei;
    }
}

/*
 * Three static shortcuts that re-read ConfigurationSettings.Current on every access, so they see a
 * replaced instance but throw NullReferenceException before AddBackEnd sets it.
 */
using TorroRex.Common.Configuration;

namespace TorroRex.Common
{
    // The running program's settings sections, reached statically.
    public static class ConfigurationHelper
    {
        public static GeneralSettings General => ConfigurationSettings.Current.General;
        public static ChangePaymentTypeSettings ChangePaymentType => ConfigurationSettings.Current.ChangePaymentType;
        public static UpgradeMessagesSettings UpgradeMessages => ConfigurationSettings.Current.UpgradeMessages;
    }
}

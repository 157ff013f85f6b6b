/*
 * Exposes an encryption key from ConfigurationSettings.Current, read anew on each access rather
 * than stored.
 */
using TorroRex.Common.Configuration;

namespace TorroRex.Entities.Constants
{
    public static class EncryptionKeys
    {
        public static class Huawei
        {
            public static string EncryptionKey => ConfigurationSettings.Current.Huawei.EncryptionKey;
        }
    }
}

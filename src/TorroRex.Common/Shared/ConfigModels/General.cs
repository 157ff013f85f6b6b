using TorroRex.Common.Configuration;

namespace TorroRex.Shared.ConfigModels
{
    public static class General
    {
        public static bool IsPreproduction()
        {
            return ConfigurationSettings.Current.General.IsPreproduction();
        }
    }
}

using TorroRex.Common.Configuration;

namespace TorroRex.Common
{
    // The settings of the running program, reached statically as TorroRex.Common.Environment.General.
    public static class Environment
    {
        public static GeneralSettings General => ConfigurationSettings.Current.General;
    }
}

namespace TorroRex.Common.Configuration
{
    public partial class ConfigurationSettings
    {
        public GeneralSettings General { get; set; }
        public SftpSettings Sftp { get; set; }
        public CareerConfigSettings CareerConfig { get; set; }
        public VimeoConfigSettings VimeoConfig { get; set; }
        public HuaweiSupportEmailSettings HuaweiSupportEmail { get; set; }
        public LogsDirectorySettings LogsDirectory { get; set; }
        public DisabledServicesSettings DisabledServices { get; set; }
    }


    public class SftpSettings
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class CareerConfigSettings
    {
        public string AllowedFileExtensons { get; set; }
        public int MaxFileSizeMB { get; set; }
        public string CareerVacancyEmail { get; set; }
    }

    public class VimeoConfigSettings
    {
        public string BaseUrl { get; set; }
        public string token { get; set; }
    }

    public class HuaweiSupportEmailSettings
    {
        public string SupportEmails { get; set; }
        public string CC { get; set; }
    }

    public class LogsDirectorySettings
    {
        public string FilePath { get; set; }
    }

}

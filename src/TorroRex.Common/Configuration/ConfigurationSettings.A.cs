namespace TorroRex.Common.Configuration
{
    public partial class ConfigurationSettings
    {
        public EmailSettings Email { get; set; }
        public EncryptionSettings Encryption { get; set; }
        public SmppSettings Smpp { get; set; }
        public SmppSettings mobily_Smpp { get; set; }
        public string[] Mobily_MSISDN_Ranges { get; set; }
        public SessionTokenSettings SessionToken { get; set; }
        public SecurityPINLockoutSettings SecurityPINLockout { get; set; }
    }

    public class EmailSettings
    {
        public string SmtpHost { get; set; }
        public int SmtpPort { get; set; }
        public string SmtpUsername { get; set; }
        public string SmtpPassword { get; set; }
        public string SenderAddress { get; set; }
        public string DisplayUsername { get; set; }
    }

    public class EncryptionSettings
    {
        public string Key { get; set; }
        public string Salt { get; set; }
        public string HyperPayKey { get; set; }
        public string HyperPayKeyProd { get; set; }
    }

    public class SmppSettings
    {
        public string IP { get; set; }
        public int Port { get; set; }
        public string SystemId { get; set; }
        public string Password { get; set; }
        public string SourceNumber { get; set; }
    }

    public class SessionTokenSettings
    {
        public int LifetimeMinutes { get; set; }
        public int ByteCount { get; set; }
    }

    public class SecurityPINLockoutSettings
    {
        public int LockoutDurationInMinutes { get; set; }
        public int LockoutTrialCount { get; set; }
    }
}

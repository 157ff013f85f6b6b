using System.Collections.Generic;

namespace TorroRex.Common.Configuration
{
    public partial class ConfigurationSettings
    {
        public MailChimpSettings MailChimpConfig { get; set; }
    }


    public class DisabledServicesSettings
    {
        public bool BypassSematiEligibilityCheck { get; set; }
        public bool IsCorrectNationalityDisabled { get; set; }
        public bool IsInternationalTransferDisabled { get; set; }
        public bool IsDeeplinkingLogDisabled { get; set; }
    }

    public class MailChimpSettings
    {
        public string ApiKey { get; set; }
        public string RegisterationAudienceId { get; set; }
        public string SimOrderAudienceId { get; set; }
        public string SimActivationAudienceId { get; set; }
    }

    public partial class SematiSettings
    {
        public string ApiKey { get; set; }
        public string EmployeeId { get; set; }
        public int LastVerification { get; set; }
        public int CallBackExpirationPeriodInSeconds { get; set; }
        public int CallBackExpirationMaxPeriodInSeconds { get; set; }
        public List<string> CorporateMsisdnPrefixes { get; set; } = new List<string>();
        public List<string> PostpaidDataMsisdnPrefixes { get; set; } = new List<string>();
        public List<string> PostpaidMsisdnPrefixes { get; set; } = new List<string>();
    }

    public partial class T2Config
    {
        public string ApiToken { get; set; }
    }

    public partial class DToneSettings
    {
        public string ApiToken { get; set; }
        public string Type { get; set; }
    }

    public partial class DingSettings
    {
        public string Api_key { get; set; }
    }

    public partial class WBKSettings
    {
        public string BearerToken { get; set; }
        public string token { get; set; }
        public string booking_source { get; set; }
    }

    public partial class PrireNoSettings
    {
        public string Api_key { get; set; }
    }

    public partial class ITGSettings
    {
        public string ICT_QUAVORIAAuthToken { get; set; }
        public string Offers_QUAVORIAAuthToken { get; set; }
        public string QUAVORIA_Auth_Token { get; set; }
        public string PushNotificationToken { get; set; }
    }

    public partial class AbsherConfig
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}

using System;

namespace TorroRex.Common.Configuration
{
    public partial class ConfigurationSettings
    {
        public GeneralSettings General { get; set; }
    }

    public class GeneralSettings
    {
        public string ContactUsEmail { get; set; }
        public double cachingAbsoluteExpirationRelativeToNowDays { get; set; }
        public double cachingSlidingExpirationDays { get; set; }
        public string SMSSendingEnable { get; set; }
        public string EarlyAccessCode { get; set; }
        public string ExpiredAccessCode { get; set; }
        public bool EnableMaintenaceModeForActivation { get; set; }
        public bool EnableEligibilityCheck { get; set; }
        public string CachingEnableFreeCache { get; set; }
        public DateTime NewUserActivationDate { get; set; }
        public string DevelopmentOTPCode { get; set; }
        public string ProductionOTPCode { get; set; }
        public string Environment { get; set; }
    }
}

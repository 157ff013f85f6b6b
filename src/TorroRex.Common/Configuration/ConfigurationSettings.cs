using System;

namespace TorroRex.Common.Configuration
{
    public partial class ConfigurationSettings
    {
        public ConnectionStringsSettings ConnectionStrings { get; set; }
        public HuaweiSettings Huawei { get; set; }
        public SematiSettings Semati { get; set; }
        public T2Config T2Config { get; set; }
        public DToneSettings DTone { get; set; }
        public DToneSettings DToneProduction { get; set; }
        public DingSettings Ding { get; set; }
        public DingSettings DingProduction { get; set; }
        public WBKSettings WBK { get; set; }
        public PrireNoSettings PrireNo { get; set; }
        public ITGSettings ITG { get; set; }
        public AbsherConfig AbsherConfig { get; set; }
        public OTOSettings OTO { get; set; }
        public PayFortConfig PayFortConfig { get; set; }
        public EtisalTroubleTicketsSettings EtisalTroubleTickets { get; set; }
        public EtisalTroubleTicketsSettings EtisalTroubleTicketsOld { get; set; }
        public AdjustSettings Adjust { get; set; }
        public PortalSettings Portal { get; set; }
    }

    public class ConnectionStringsSettings
    {
        public string DefaultConnection { get; set; }
    }

    public class GeneralSettings
    {
        public string Environment { get; set; }
        public bool EnableMaintenaceModeForActivation { get; set; }
        public string HybridNationalId { get; set; }
        public bool IsDingProduction { get; set; }
        public bool IsDToneProduction { get; set; }
        public string ContactUsEmail { get; set; }
        public bool IsMultiSessionForSameUserEnabled { get; set; }
        public double cachingAbsoluteExpirationRelativeToNowDays { get; set; }
        public double cachingSlidingExpirationDays { get; set; }
        public bool SMSSendingEnable { get; set; }
        public string EarlyAccessCode { get; set; }
        public string ExpiredAccessCode { get; set; }
        public bool EnableEligibilityCheck { get; set; }
        public bool CachingEnableFreeCache { get; set; }
        public DateTime NewUserActivationDate { get; set; }
        public string DevelopmentOTPCode { get; set; }
        public string ProductionOTPCode { get; set; }
        public bool EnableLogOutgoingRequestsAndResponses { get; set; }
        public string English { get; set; }
        public string Arabic { get; set; }
        public string AttachmentsDirectory { get; set; }
        public string BackendUrl { get; set; }
        public string RemoteServers { get; set; }
        public string RemoteAttachmentBase { get; set; }

        public bool IsPreproduction()
        {
            return Environment == "Preproduction";
        }

        public bool IsProduction()
        {
            return Environment == "Production";
        }
    }

    public class HuaweiSettings
    {
        public string URL { get; set; }
        public string BillHistoryFileURL { get; set; }
    }

    public partial class SematiSettings
    {
        public string BaseUrl { get; set; }
        public string SematiBaseUrl { get; set; }
        public string SematiGatewayBaseUrl { get; set; }
        public string ClientActivationToken { get; set; }
    }

    public partial class T2Config
    {
        public string BaseUrl { get; set; }
    }

    public partial class DToneSettings
    {
        public string BaseUrl { get; set; }
    }

    public partial class DingSettings
    {
        public string BaseUrl { get; set; }
    }

    public partial class WBKSettings
    {
        public string BaseUrl { get; set; }
    }

    public partial class PrireNoSettings
    {
        public string BaseUrl { get; set; }
    }

    public partial class ITGSettings
    {
        public string BaseUrl { get; set; }
    }

    public partial class AbsherConfig
    {
        public string EndPointUrl { get; set; }
    }

    public class OTOSettings
    {
        public string Url { get; set; }
    }

    public class PayFortConfig
    {
        public string ApiUrl { get; set; }
    }

    public class EtisalTroubleTicketsSettings
    {
        public string URL { get; set; }
    }

    public class AdjustSettings
    {
        public string BaseUrl { get; set; }
        public string BearerToken { get; set; }
        public string ApiKey { get; set; }
    }

    public class PortalSettings
    {
        public string ApiKey { get; set; }
    }
}

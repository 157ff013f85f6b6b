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

    public partial class HuaweiSettings
    {
        public string URL { get; set; }
        public string BillHistoryFileURL { get; set; }
    }

    public class SematiSettings
    {
        public string BaseUrl { get; set; }
        public string SematiBaseUrl { get; set; }
        public string SematiGatewayBaseUrl { get; set; }
        public string ClientActivationToken { get; set; }
    }

    public class T2Config
    {
        public string BaseUrl { get; set; }
    }

    public class DToneSettings
    {
        public string BaseUrl { get; set; }
    }

    public class DingSettings
    {
        public string BaseUrl { get; set; }
    }

    public class WBKSettings
    {
        public string BaseUrl { get; set; }
    }

    public class PrireNoSettings
    {
        public string BaseUrl { get; set; }
    }

    public class ITGSettings
    {
        public string BaseUrl { get; set; }
    }

    public class AbsherConfig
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

namespace TorroRex.Common.Configuration
{
    public partial class ConfigurationSettings
    {
        // The settings the program was composed with, for the static views in TorroRex.Shared.ConfigModels.
        public static ConfigurationSettings Current { get; set; }

        public HuaweiNewPoolSettings HuaweiNewPool { get; set; }
        public GeneralSettings General { get; set; }
        public EncryptionSettings Encryption { get; set; }
        public DisabledServicesSettings DisabledServices { get; set; }
        public BalanceTransferSettings BalanceTransfer { get; set; }
        public GatewayPercentageAccessSettings GatewayPercentageAccess { get; set; }
        public DepositTextSettings DepositText { get; set; }
    }

    public partial class HuaweiSettings
    {
        public int? Version { get; set; }
        public string Channel { get; set; }
        public string PartnerId { get; set; }
        public string AccessUser { get; set; }
        public string AccessPassword { get; set; }
        public string BlueAccessPassword { get; set; }
        public string HuaweiQueryNumberPool { get; set; }
        public string ArServicesContractName { get; set; }
        public string ArServicesURL { get; set; }
        public string EncryptionKey { get; set; }
    }

    public class HuaweiNewPoolSettings
    {
        public bool UseNewPool { get; set; }
        public string Channel { get; set; }
        public string AccessUser { get; set; }
        public string OperatorId { get; set; }
    }

    public class EncryptionSettings
    {
        public string Key { get; set; }
        public string Salt { get; set; }
        public string HyperPayKey { get; set; }
        public string HyperPayKeyProd { get; set; }
    }

    public class DepositTextSettings
    {
        public string EN { get; set; }
        public string AR { get; set; }
    }

    public class GatewayPercentageAccessSettings
    {
        public int AccountBalanceAndFreeUnitAccess { get; set; }
    }

    public class BalanceTransferSettings
    {
        public decimal TransferFees { get; set; }
    }

    public partial class DisabledServicesSettings
    {
        public bool IsSendInitialBalanceDisabled { get; set; }
    }

    public partial class GeneralSettings
    {
        public string Environment { get; set; }
        public bool CachingEnableFreeCache { get; set; }
        public bool SMSSendingEnable { get; set; }
        public bool ShowVanityNumbers { get; set; }
        public int DelaySuppOfferSubscription { get; set; }
        public int FUPInGBPerDay { get; set; }
        public string GigaCoinTypeId { get; set; }
        public decimal MinPartialBillAmount { get; set; }
        public decimal OnboardingPostPaidVat { get; set; }
        public decimal SIMReplacementFeesWithVat { get; set; }
        public decimal SIMReplacementFeesWithoutVat { get; set; }
        public bool EnableLogOutgoingRequestsAndResponses { get; set; }
        public double cachingAbsoluteExpirationRelativeToNowDays { get; set; }
        public double cachingSlidingExpirationDays { get; set; }

        public bool IsPreproduction()
        {
            return Environment == "Preproduction";
        }
    }
}

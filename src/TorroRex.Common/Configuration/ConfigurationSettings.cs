/*
 * Plain settings classes, one per area, grouped under the root ConfigurationSettings object; apart
 * from the four environment checks in GeneralSettings they hold only auto-properties. Nothing here
 * validates or fills values. Unset strings, objects and lists stay null, numbers stay zero,
 * booleans stay false and TimeSpans stay zero. The exception is the three Semati prefix lists,
 * which start empty. The static Current property is the only process-wide state; every other
 * member belongs to an instance. Service code reads single groups, such as ClientService reading
 * the General caching values and the Huawei encryption key.
 */
using System.Collections.Generic;
using System;

namespace TorroRex.Common.Configuration
{
    public partial class ConfigurationSettings
    {
        /// <summary>
        /// Holds the single DefaultConnection string; the property is null when its section is not
        /// set.
        /// </summary>
        public ConnectionStringsSettings ConnectionStrings { get; set; }
        public HuaweiSettings Huawei { get; set; }
        public SematiSettings Semati { get; set; }
        public T2Config T2Config { get; set; }
        /// <summary>
        /// DTone and DToneProduction share DToneSettings, so both carry the same base URL, token
        /// and type fields and are filled independently; GeneralSettings has a separate
        /// IsDToneProduction flag with a matching name.
        /// </summary>
        public DToneSettings DTone { get; set; }
        public DToneSettings DToneProduction { get; set; }
        /// <summary>
        /// Ding and DingProduction are two independent DingSettings instances with the same fields,
        /// paired with the IsDingProduction flag in GeneralSettings.
        /// </summary>
        public DingSettings Ding { get; set; }
        public DingSettings DingProduction { get; set; }
        public WBKSettings WBK { get; set; }
        public PrireNoSettings PrireNo { get; set; }
        public ITGSettings ITG { get; set; }
        public AbsherConfig AbsherConfig { get; set; }
        public OTOSettings OTO { get; set; }
        public PayFortConfig PayFortConfig { get; set; }
        /// <summary>
        /// The current and Old trouble-ticket entries share one type, so each carries its own URL,
        /// grant type, user name and password.
        /// </summary>
        public EtisalTroubleTicketsSettings EtisalTroubleTickets { get; set; }
        public EtisalTroubleTicketsSettings EtisalTroubleTicketsOld { get; set; }
        public AdjustSettings Adjust { get; set; }
        public PortalSettings Portal { get; set; }
        public EmailSettings Email { get; set; }
        public EncryptionSettings Encryption { get; set; }
        /// <summary>
        /// Smpp and mobily_Smpp are two independent SmppSettings instances with identical fields;
        /// setting one does not fill the other.
        /// </summary>
        public SmppSettings Smpp { get; set; }
        public SmppSettings mobily_Smpp { get; set; }
        /// <summary>
        /// A plain string array, null when unset; its entries are kept as text, and no range format
        /// is checked here.
        /// </summary>
        public string[] Mobily_MSISDN_Ranges { get; set; }
        public SessionTokenSettings SessionToken { get; set; }
        public SecurityPINLockoutSettings SecurityPINLockout { get; set; }
        public GeneralSettings General { get; set; }
        public SftpSettings Sftp { get; set; }
        public CareerConfigSettings CareerConfig { get; set; }
        public VimeoConfigSettings VimeoConfig { get; set; }
        public HuaweiSupportEmailSettings HuaweiSupportEmail { get; set; }
        public LogsDirectorySettings LogsDirectory { get; set; }
        public DisabledServicesSettings DisabledServices { get; set; }
        // The settings the program was composed with, for the static views in TorroRex.Shared.ConfigModels.
        public static ConfigurationSettings Current { get; set; }
        public HuaweiNewPoolSettings HuaweiNewPool { get; set; }
        public BalanceTransferSettings BalanceTransfer { get; set; }
        public GatewayPercentageAccessSettings GatewayPercentageAccess { get; set; }
        public DepositTextSettings DepositText { get; set; }
        public MailChimpSettings MailChimpConfig { get; set; }
        public ChangePaymentTypeSettings ChangePaymentType { get; set; }
        public UpgradeMessagesSettings UpgradeMessages { get; set; }
        public HyperPayConfig HyperPayConfig { get; set; }
        public PaymentsBackgroundConfig PaymentsBackgroundConfig { get; set; }
        public PrometheusConfig PrometheusConfig { get; set; }
        public HuaweiTroubleTicketsSettings HuaweiTroubleTickets { get; set; }
        public TCCConfigSettings TCCConfig { get; set; }
        public BlueConfigSettings BlueConfig { get; set; }
        public SalesAppSettings SalesApp { get; set; }
        public PdfConfigSettings PdfConfig { get; set; }
        public MGMConfigSettings MGMConfig { get; set; }
    }

    public class ConnectionStringsSettings
    {
        public string DefaultConnection { get; set; }
    }

    /// <summary>
    /// Application-wide switches, fees, codes, URLs and paths; beyond holding values, the class
    /// only adds the exact-match checks on Environment.
    /// </summary>
    public class GeneralSettings
    {
        /// <summary>
        /// Read by the four Is... methods below; any text other than their four exact names makes
        /// all of them return false.
        /// </summary>
        public string Environment { get; set; }
        public bool EnableMaintenaceModeForActivation { get; set; }
        public string HybridNationalId { get; set; }
        public bool IsDingProduction { get; set; }
        public bool IsDToneProduction { get; set; }
        public string ContactUsEmail { get; set; }
        public bool IsMultiSessionForSameUserEnabled { get; set; }
        /// <summary>
        /// A day count held as a double, so fractions work: 0.5 becomes a 12-hour absolute lifetime
        /// when GetCachedSecondaryPlans passes it to TimeSpan.FromDays.
        /// </summary>
        public double cachingAbsoluteExpirationRelativeToNowDays { get; set; }
        /// <summary>
        /// Sliding window in days for the same cache entry; with 1 here and 7 above, an entry
        /// unread for a day is dropped, and any entry is dropped after 7 days however often it is
        /// read.
        /// </summary>
        public double cachingSlidingExpirationDays { get; set; }
        public bool SMSSendingEnable { get; set; }
        public string EarlyAccessCode { get; set; }
        public string ExpiredAccessCode { get; set; }
        public bool EnableEligibilityCheck { get; set; }
        /// <summary>
        /// When true, GetCachedSecondaryPlans removes its entry before every read, so each call
        /// goes to the repository and the two expiry values above never keep anything for long.
        /// </summary>
        public bool CachingEnableFreeCache { get; set; }
        /// <summary>
        /// Bound from text as a date; it stays DateTime.MinValue when the key is absent.
        /// </summary>
        public DateTime NewUserActivationDate { get; set; }
        /// <summary>
        /// Both OTP codes are strings, so a value with leading zeros keeps them.
        /// </summary>
        public string DevelopmentOTPCode { get; set; }
        public string ProductionOTPCode { get; set; }
        public bool EnableLogOutgoingRequestsAndResponses { get; set; }
        public string English { get; set; }
        public string Arabic { get; set; }
        public string AttachmentsDirectory { get; set; }
        public string BackendUrl { get; set; }
        public string RemoteServers { get; set; }
        public string RemoteAttachmentBase { get; set; }

        /// <summary>
        /// Exact, case-sensitive ordinal comparison: "preproduction" or a value with extra spaces
        /// returns false, and a null Environment makes this check and the three below all false.
        /// </summary>
        public bool IsPreproduction()
        {
            return Environment == "Preproduction";
        }

        /// <summary>
        /// Same exact match as above; for any one Environment value, at most one of the four checks
        /// returns true.
        /// </summary>
        public bool IsProduction()
        {
            return Environment == "Production";
        }

        public bool IsStaging()
        {
            return Environment == "Staging";
        }

        public bool IsDevelopment()
        {
            return Environment == "Development";
        }
        /// <summary>
        /// These settings after the methods bind like the ones above, because binding matches
        /// property names and not their position.
        /// </summary>
        public bool ShowVanityNumbers { get; set; }
        public int DelaySuppOfferSubscription { get; set; }
        public int FUPInGBPerDay { get; set; }
        public string GigaCoinTypeId { get; set; }
        public decimal MinPartialBillAmount { get; set; }
        /// <summary>
        /// Fees, VAT and bill amounts are decimal, so a value such as 0.15 keeps its exact base-10
        /// digits without binary rounding.
        /// </summary>
        public decimal OnboardingPostPaidVat { get; set; }
        public decimal SIMReplacementFeesWithVat { get; set; }
        public decimal SIMReplacementFeesWithoutVat { get; set; }
        public bool EnablePlansUpdateJob { get; set; }
        public int RetentionOfferEligibilityDays { get; set; }
        public bool showClientPopup { get; set; }
        /// <summary>
        /// A TimeSpan bound from text such as 00:30:00 for thirty minutes; it is zero when unset.
        /// </summary>
        public TimeSpan ActivationSimReminderDelay { get; set; }
        public bool IsSimReplacementfree { get; set; }
        public int RefundMoneyAfterReminderDelay { get; set; }
        public int MaxAutoPaymentRecordsPerUser { get; set; }
        public decimal Vat { get; set; }
        /// <summary>
        /// This list has no initializer, so it stays null when the configuration omits it, unlike
        /// the Semati prefix lists.
        /// </summary>
        public List<string> PromoCodePrefixes { get; set; }
        public string ReferralCodePrefix { get; set; }
        public string ReleaseDate { get; set; }
        public string TempSuspensionOfferId { get; set; }
        public decimal ActivateSuspensionFees { get; set; }
        public decimal SuspensionFeesPerDay { get; set; }
        public string BenefitNotificationEmail { get; set; }
        public string EInvoiceUrl { get; set; }
        public bool EnableActivation { get; set; }
        /// <summary>
        /// Whole minutes as an int; it is zero when unset, and no range is enforced here.
        /// </summary>
        public int AllowedActivationTimeInMinutes { get; set; }
        public string VanityNumbersSecurityFixReleaseDate { get; set; }
    }

    public class HuaweiSettings
    {
        public string URL { get; set; }
        public string BillHistoryFileURL { get; set; }
        /// <summary>
        /// Nullable, so an absent version reads as null rather than 0 and the two cases can be told
        /// apart.
        /// </summary>
        public int? Version { get; set; }
        public string Channel { get; set; }
        public string PartnerId { get; set; }
        public string AccessUser { get; set; }
        public string AccessPassword { get; set; }
        public string BlueAccessPassword { get; set; }
        public string HuaweiQueryNumberPool { get; set; }
        public string ArServicesContractName { get; set; }
        public string ArServicesURL { get; set; }
        /// <summary>
        /// HandleClientWithoutNID passes this as the key to EncryptionHelper.Decode when it turns
        /// the certificate number returned by Huawei into the stored national id.
        /// </summary>
        public string EncryptionKey { get; set; }
        public int MultiSIMCheckNumberOfDays { get; set; }
        public string FNFGroupId { get; set; }
        public string FNFOfferId { get; set; }
        public string FNFOfferingId { get; set; }
        public string JuniorSubOfferId { get; set; }
        public int PickESimNumberOfTries { get; set; }
        public string CallScreenNumberOfferId { get; set; }
        public string CallScreenCountryOfferId { get; set; }
        public int MaxUsersForShare { get; set; }
        /// <summary>
        /// A TimeSpan interval; it is zero when unset.
        /// </summary>
        public TimeSpan MNPCheckInterval { get; set; }
    }

    public class SematiSettings
    {
        public string BaseUrl { get; set; }
        public string SematiBaseUrl { get; set; }
        public string SematiGatewayBaseUrl { get; set; }
        public string ClientActivationToken { get; set; }
        public string ApiKey { get; set; }
        public string EmployeeId { get; set; }
        public int LastVerification { get; set; }
        public int CallBackExpirationPeriodInSeconds { get; set; }
        public int CallBackExpirationMaxPeriodInSeconds { get; set; }
        /// <summary>
        /// These three lists start empty, so code that enumerates them needs no null check when the
        /// configuration leaves them out, unless something assigns null.
        /// </summary>
        public List<string> CorporateMsisdnPrefixes { get; set; } = new List<string>();
        public List<string> PostpaidDataMsisdnPrefixes { get; set; } = new List<string>();
        public List<string> PostpaidMsisdnPrefixes { get; set; } = new List<string>();
    }

    public class T2Config
    {
        public string BaseUrl { get; set; }
        public string ApiToken { get; set; }
    }

    public class DToneSettings
    {
        public string BaseUrl { get; set; }
        public string ApiToken { get; set; }
        public string Type { get; set; }
    }

    public class DingSettings
    {
        public string BaseUrl { get; set; }
        public string Api_key { get; set; }
    }

    public class WBKSettings
    {
        public string BaseUrl { get; set; }
        public string BearerToken { get; set; }
        public string token { get; set; }
        public string booking_source { get; set; }
    }

    public class PrireNoSettings
    {
        public string BaseUrl { get; set; }
        public string Api_key { get; set; }
    }

    public class ITGSettings
    {
        public string BaseUrl { get; set; }
        public string ICT_QUAVORIAAuthToken { get; set; }
        public string Offers_QUAVORIAAuthToken { get; set; }
        public string QUAVORIA_Auth_Token { get; set; }
        public string PushNotificationToken { get; set; }
        public string PushNotificationUrl { get; set; }
    }

    public class AbsherConfig
    {
        public string EndPointUrl { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class OTOSettings
    {
        public string Url { get; set; }
        public string RefreshToken { get; set; }
    }

    public class PayFortConfig
    {
        public string ApiUrl { get; set; }
        public string AccessCode { get; set; }
        public string MerchantIdentifier { get; set; }
        public string ShaRequestPhrase { get; set; }
        public string ShaResponsePhrase { get; set; }
        /// <summary>
        /// A TimeSpan delay; it is separate from the HyperPay CheckStatusDelay of the same name,
        /// and each is set on its own.
        /// </summary>
        public TimeSpan CheckStatusDelay { get; set; }
    }

    public class EtisalTroubleTicketsSettings
    {
        public string URL { get; set; }
        public string GrantType { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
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

    public class EmailSettings
    {
        public string SmtpHost { get; set; }
        /// <summary>
        /// The port is an int; it is zero when unset.
        /// </summary>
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
        /// <summary>
        /// Token lifetime in minutes and a byte count; both are zero when unset, and no range is
        /// enforced here.
        /// </summary>
        public int LifetimeMinutes { get; set; }
        public int ByteCount { get; set; }
    }

    public class SecurityPINLockoutSettings
    {
        /// <summary>
        /// Lockout length in minutes and a trial count, both plain ints that are not range-checked
        /// here.
        /// </summary>
        public int LockoutDurationInMinutes { get; set; }
        public int LockoutTrialCount { get; set; }
    }

    public class SftpSettings
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class CareerConfigSettings
    {
        /// <summary>
        /// The allowed extensions are held as one string, not as a list, so any splitting is left
        /// to the reader.
        /// </summary>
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

    public class HuaweiNewPoolSettings
    {
        /// <summary>
        /// A pool switch stored with its own channel, access user and operator id, kept apart from
        /// the main Huawei group's values.
        /// </summary>
        public bool UseNewPool { get; set; }
        public string Channel { get; set; }
        public string AccessUser { get; set; }
        public string OperatorId { get; set; }
    }

    public class DepositTextSettings
    {
        public string EN { get; set; }
        public string AR { get; set; }
    }

    public class GatewayPercentageAccessSettings
    {
        /// <summary>
        /// Four plain ints; nothing here limits them to any range.
        /// </summary>
        public int AccountBalanceAndFreeUnitAccess { get; set; }
        public int ProfileAccess { get; set; }
        public int CarouselAccess { get; set; }
        public int BenefitsAccess { get; set; }
    }

    public class BalanceTransferSettings
    {
        /// <summary>
        /// The fee is a decimal; it is zero when unset.
        /// </summary>
        public decimal TransferFees { get; set; }
    }

    public class DisabledServicesSettings
    {
        /// <summary>
        /// Each flag defaults to false when its key is absent, so leaving a key out never turns a
        /// switch on.
        /// </summary>
        public bool IsSendInitialBalanceDisabled { get; set; }
        public bool BypassSematiEligibilityCheck { get; set; }
        public bool IsCorrectNationalityDisabled { get; set; }
        public bool IsInternationalTransferDisabled { get; set; }
        public bool IsDeeplinkingLogDisabled { get; set; }
        public bool IsExtraSimDisabled { get; set; }
        public bool IsSimReplacementDisabled { get; set; }
        public bool IsAutoPaymentDisabled { get; set; }
        public bool IsWebookTicketsDisabled { get; set; }
        public bool IsSharedBenefitsDisabled { get; set; }
        public bool IsUnpickedNumberDisabled { get; set; }
    }

    public class MailChimpSettings
    {
        public string ApiKey { get; set; }
        public string RegisterationAudienceId { get; set; }
        public string SimOrderAudienceId { get; set; }
        public string SimActivationAudienceId { get; set; }
    }

    public class ChangePaymentTypeSettings
    {
        /// <summary>
        /// Each month count is paired with an Enable flag; unset, the flags are false and the
        /// counts zero.
        /// </summary>
        public bool EnableValidateMonthsBetweenRequests { get; set; }
        public int AllowedMonthsBetweenRequests { get; set; }
        public bool EnableValidateMonthsAfterActivation { get; set; }
        public int AllowedMonthsAfterActivation { get; set; }
        public bool EnablePostpaidCheck { get; set; }
    }

    public class UpgradeMessagesSettings
    {
        public string FreeSimEn { get; set; }
        public string FreeSimAr { get; set; }
        public string PaidSimEn { get; set; }
        public string PaidSimAR { get; set; }
    }

    public class HyperPayConfig
    {
        public string BaseUrl { get; set; }
        public string BearerToken { get; set; }
        public string EntityId { get; set; }
        public string ApplePayEntityId { get; set; }
        public string RecurringEntityId { get; set; }
        public string Currency { get; set; }
        /// <summary>
        /// The delay is a TimeSpan while the pending duration is in whole minutes, so the two use
        /// different unit styles.
        /// </summary>
        public TimeSpan CheckStatusDelay { get; set; }
        public int PendingTransactionDurationInMin { get; set; }
    }

    public class PaymentsBackgroundConfig
    {
        /// <summary>
        /// A TimeSpan retry interval; it is zero when unset.
        /// </summary>
        public TimeSpan RetryCheckStatusInterval { get; set; }
    }

    public class PrometheusConfig
    {
        /// <summary>
        /// The schedule is a TimeSpan and escalation is in whole hours; the mail fields are single
        /// strings, not lists.
        /// </summary>
        public TimeSpan ScheduleInterval { get; set; }
        public string EmployeesReportMails { get; set; }
        public string MangersReportMails { get; set; }
        public string SupportEmployeeReportMail { get; set; }
        public int EscalateMangersAfterHours { get; set; }
    }

    public class HuaweiTroubleTicketsSettings
    {
        public string URL { get; set; }
        public string Channel { get; set; }
        public string OperatorId { get; set; }
        public string TenantId { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class TCCConfigSettings
    {
        public string EndPoint { get; set; }
        public string Token { get; set; }
    }

    public class BlueConfigSettings
    {
        public string BlueUnitMeasure { get; set; }
    }

    public class SalesAppSettings
    {
        public string Token { get; set; }
        /// <summary>
        /// A token plus one string per operation; none of them is checked for form here.
        /// </summary>
        public string CreatePromissoryNote { get; set; }
        public string CancelPromissoryNote { get; set; }
        public string PromissoryNoteStatus { get; set; }
        public string SimInfoUrl { get; set; }
        public string GenerateEInvoice { get; set; }
        public string EligiblePlans { get; set; }
        public string EligibleAddons { get; set; }
    }

    public class PdfConfigSettings
    {
        /// <summary>
        /// English and Arabic input file names share a single output directory.
        /// </summary>
        public string InputFileName { get; set; }
        public string InputFileNameAr { get; set; }
        public string OutputDirectory { get; set; }
    }

    public class MGMConfigSettings
    {
        /// <summary>
        /// Prepaid and postpaid rewards each have their own item id.
        /// </summary>
        public string PrepaidRewardItemId { get; set; }
        public string PostpaidRewardItemId { get; set; }
    }
}

/*
 * Gives code that holds an IServiceProvider one named call for each dependency it may need:
 * repositories, benefit validation strategies, email-sending strategies closed over a data type,
 * an SMS strategy, configuration, a random number source and a few services. Every method is a
 * thin wrapper over GetRequiredService. They keep no state and cache nothing, so each call asks
 * the container again, and whether two calls return the same instance depends only on how that
 * type was registered. GetRequiredService throws InvalidOperationException when no registration
 * exists, so a missing registration fails at the call site instead of returning null.
 */
using DocumentFormat.OpenXml.Vml.Office;
using TorroRex.Repositories.Repositories;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Services;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Strategies.Base;
using TorroRex.Services.Strategies.Email;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Common.Configuration;
using System;
using System.Security.Cryptography;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using TorroRex.Services.Services.Benefits;
using TorroRex.Services.Strategies.Base.Contracts;

namespace TorroRex.Services.Base
{
    public static partial class ServiceExtensions
    {
        /// <summary>
        /// Every getter below follows this shape: the extension method forwards to
        /// GetRequiredService for one interface. A type that is registered as scoped should be
        /// resolved from a scope's provider, not the root one, so that the instance is disposed
        /// with that scope.
        /// </summary>
        public static IEContractRepository GetEContractRepository(this IServiceProvider services)
            => services.GetRequiredService<IEContractRepository>();

        public static INationalityRepository GetNationalityRepository(this IServiceProvider services)
            => services.GetRequiredService<INationalityRepository>();

        public static IDeliveryOrderDetailsRepository GetDeliveryOrderDetailsRepository(this IServiceProvider services)
            => services.GetRequiredService<IDeliveryOrderDetailsRepository>();

        public static IOperatorRepository GetOperatorRepository(this IServiceProvider services)
            => services.GetRequiredService<IOperatorRepository>();    

        /// <summary>
        /// Resolves the repository registered under IThirdPartyErrorRepository. Like its
        /// neighbours, it throws if that interface was never added to the container.
        /// </summary>
        public static IThirdPartyErrorRepository GetThirdPartyErrorRepository(this IServiceProvider services)
            => services.GetRequiredService<IThirdPartyErrorRepository>();

        public static IPurchaseRepository GetPurchaseRepository(this IServiceProvider services)
            => services.GetRequiredService<IPurchaseRepository>();

        public static IProductRepository GetProductRepository(this IServiceProvider services)
            => services.GetRequiredService<IProductRepository>();

        public static IWebsiteMetadataRepository GetWebsiteMetadataRepository(this IServiceProvider services)
            => services.GetRequiredService<IWebsiteMetadataRepository>();

        public static IOfferRepository GetOfferRepository(this IServiceProvider services)
            => services.GetRequiredService<IOfferRepository>();

        public static IBenefitGameRepository GetBenefitGameRepository(this IServiceProvider services)
            => services.GetRequiredService<IBenefitGameRepository>();

        public static ISecurityPINRepository GetSecurityPINRepository(this IServiceProvider services)
            => services.GetRequiredService<ISecurityPINRepository>();

        public static ISecondaryLineRepository GetSecondaryLineRepository(this IServiceProvider services)
            => services.GetRequiredService<ISecondaryLineRepository>();

        /// <summary>
        /// Resolves a service contract rather than a repository. It lives in this list of
        /// repository getters but is resolved the same way, through GetRequiredService.
        /// </summary>
        public static IPDFAttachmentService GetPDFAttachmentService(this IServiceProvider services)
            => services.GetRequiredService<IPDFAttachmentService>();

        /// <summary>
        /// This getter and the three that follow each need their own registration. Registering one
        /// of the plan or transfer repositories does nothing to satisfy the others.
        /// </summary>
        public static ICurrentClientPlanRepository GetCurrentClientPlanRepository(this IServiceProvider services)
            => services.GetRequiredService<ICurrentClientPlanRepository>();
        
        public static IPlanReplacementRepository GetPlanReplacementRepository(this IServiceProvider services)
            => services.GetRequiredService<IPlanReplacementRepository>();
        
        public static ITransferDenominationRepository GetTransferDenominationRepository(this IServiceProvider services)
            => services.GetRequiredService<ITransferDenominationRepository>();
        
        public static IBalanceTransferRepository GetBalanceTransferRepository(this IServiceProvider services)
            => services.GetRequiredService<IBalanceTransferRepository>();
        
        /// <summary>
        /// The method name speaks of voice mail, but the type it resolves is
        /// IValueAddedServicesRepository. Callers therefore get whatever implementation is
        /// registered for value-added services.
        /// </summary>
        public static IValueAddedServicesRepository GetVoiceMailRepository(this IServiceProvider services)
            => services.GetRequiredService<IValueAddedServicesRepository>();        
        
        public static IRecurringPaymentRepository GetRecurringPaymentRepository(this IServiceProvider services)
            => services.GetRequiredService<IRecurringPaymentRepository>();
        public static IDeepLinkingUrlRepository GetDeepLinkingUrlRepository(this IServiceProvider services)
            => services.GetRequiredService<IDeepLinkingUrlRepository>();
        
        /// <summary>
        /// Resolves the repository for blacklisted national IDs. Its body is an expression, like
        /// most getters here, so the call returns the container's instance directly.
        /// </summary>
        public static IBlacklistedNationalIDRepository GetBlacklistedNationalIDRepository(this IServiceProvider services)
          => services.GetRequiredService<IBlacklistedNationalIDRepository>();        
        
        /// <summary>
        /// This getter and the next two resolve three separate shared-benefits interfaces: the
        /// benefits, their configuration and their history. Each must be registered on its own, or
        /// the matching call throws.
        /// </summary>
        public static ISharedBenefitsRepository GetSharedBenefitsRepository(this IServiceProvider services)
          => services.GetRequiredService<ISharedBenefitsRepository>();


        public static ISharedBenefitsConfigurationRepository GetSharedBenefitsConfigurationRepository(this IServiceProvider services)
          => services.GetRequiredService<ISharedBenefitsConfigurationRepository>();

        public static ISharedBenefitsHistoryRepository GetSharedBenefitsHistoryRepository(this IServiceProvider services)
          => services.GetRequiredService<ISharedBenefitsHistoryRepository>();

        public static ISematiTokenRepository GetSematiTokenRepository(this IServiceProvider services)
          => services.GetRequiredService<ISematiTokenRepository>();

        public static IBenefitGamePaymentRepository GetBenefitGamePaymentRepository(this IServiceProvider services)
          => services.GetRequiredService<IBenefitGamePaymentRepository>();

        /// <summary>
        /// There are two transaction-history interfaces here, one for the history and one for the
        /// view. They are distinct container keys, so registering one does not make the other
        /// resolvable.
        /// </summary>
        public static ITransactionHistoryRepository GetTransactionHistoryRepository(this IServiceProvider services)
          => services.GetRequiredService<ITransactionHistoryRepository>();

        public static ITransactionHistoryViewRepository GetTransactionHistoryViewRepository(this IServiceProvider services)
          => services.GetRequiredService<ITransactionHistoryViewRepository>();

        public static IItemPurchasedRepository GetItemPurchasedRepository(this IServiceProvider services)
          => services.GetRequiredService<IItemPurchasedRepository>();

        public static ICountryRepository GetCountryRepository(this IServiceProvider services)
         => services.GetRequiredService<ICountryRepository>();

        public static ICountryCodeRepository GetCountryCodeRepository(this IServiceProvider services)
         => services.GetRequiredService<ICountryCodeRepository>();

        public static ICommitmentRepository GetCommitmentRepository(this IServiceProvider services)
         => services.GetRequiredService<ICommitmentRepository>();

        public static IAdjustEventRepository GetAdjustEventRepository(this IServiceProvider services)
         => services.GetRequiredService<IAdjustEventRepository>();

        public static IPromissoryNoteRepository GetPromissoryNoteRepository(this IServiceProvider services)
         => services.GetRequiredService<IPromissoryNoteRepository>();

        public static IRefundRequestRepository GetRefundRequestRepository(this IServiceProvider services)
         => services.GetRequiredService<IRefundRequestRepository>();

        public static IEntertainmentRepository GetEntertainmentRepository(this IServiceProvider services)
         => services.GetRequiredService<IEntertainmentRepository>();

        public static IOutgoingLogEntryRepository GetOutgoingLogEntryRepository(this IServiceProvider services)
         => services.GetRequiredService<IOutgoingLogEntryRepository>();

        public static ISimCardRepository GetSimCardRepository(this IServiceProvider services)
         => services.GetRequiredService<ISimCardRepository>();

        public static IChangePaymentTypeRepository GetChangePaymentTypeRepository(this IServiceProvider services)
         => services.GetRequiredService<IChangePaymentTypeRepository>();

        public static ICancelPlanSubscribtionRepository GetCancelPlanSubscribtionRepository(this IServiceProvider services)
         => services.GetRequiredService<ICancelPlanSubscribtionRepository>();

        public static IActivationTokenProcessRepository GetActivationTokenProcessRepository(this IServiceProvider services)
         => services.GetRequiredService<IActivationTokenProcessRepository>();

        public static IChangePlanEligibilityRepository GetChangePlanEligibilityRepository(this IServiceProvider services)
         => services.GetRequiredService<IChangePlanEligibilityRepository>();

        /// <summary>
        /// The interface name is spelled IInternatationalTransferRepository, while the method is
        /// named GetInternationalTransferRepository. The generic argument must match the declared
        /// interface exactly for the lookup to succeed.
        /// </summary>
        public static IInternatationalTransferRepository GetInternationalTransferRepository(this IServiceProvider services)
         => services.GetRequiredService<IInternatationalTransferRepository>();

        public static IPromotionRepository GetPromotionRepository(this IServiceProvider services)
        => services.GetRequiredService<IPromotionRepository>();

        public static IOffersPromoLogRepository GetOffersPromoLogRepository(this IServiceProvider services)
        => services.GetRequiredService<IOffersPromoLogRepository>();

        /// <summary>
        /// The three validation strategies are resolved by their concrete class, not by an
        /// interface. Each class must be registered under its own type; registering it only behind
        /// an interface would make this call throw.
        /// </summary>
        public static BenefitExperienceValidationStrategy GetBenefitExperienceValidation(this IServiceProvider services)
         => services.GetRequiredService<BenefitExperienceValidationStrategy>();

        public static BenefitVoucherValidationStrategy GetBenefitVoucherValidation(this IServiceProvider services)
         => services.GetRequiredService<BenefitVoucherValidationStrategy>();

        public static BenefitExploreValidationStrategy GetBenefitExploreValidation(this IServiceProvider services)
         => services.GetRequiredService<BenefitExploreValidationStrategy>();

        /// <summary>
        /// Each email strategy is a different closed generic, here
        /// IEmailSendingStrategy&lt;PortingNumberEmailData&gt;. It is satisfied either by its own
        /// registration or by an open generic registration that the container closes over the data
        /// type.
        /// </summary>
        public static IEmailSendingStrategy<PortingNumberEmailData> GetNumberPortingEmailStrategy(this IServiceProvider services)
          => services.GetRequiredService<IEmailSendingStrategy<PortingNumberEmailData>>();

        public static IEmailSendingStrategy<ChangePasswordEmailData> GetChangePasswordEmailStrategy(this IServiceProvider services)
          => services.GetRequiredService<IEmailSendingStrategy<ChangePasswordEmailData>>();
        
        public static IEmailSendingStrategy<ForgotPasswordEmailData> GetForgotPasswordEmailStrategy(this IServiceProvider services)                
          => services.GetRequiredService<IEmailSendingStrategy<ForgotPasswordEmailData>>();        
                
        /// <summary>
        /// Resolves the email strategy for EmailVerificationData. The container picks the
        /// implementation by the generic argument alone, so the method name plays no part in which
        /// strategy comes back.
        /// </summary>
        public static IEmailSendingStrategy<EmailVerificationData> GetEmailVerifictionStrategy(this IServiceProvider services)                
          => services.GetRequiredService<IEmailSendingStrategy<EmailVerificationData>>();

        public static IEmailSendingStrategy<CheckHealthReportEmailData> GetCheckHealthReportEmailStrategy(this IServiceProvider services)
          => services.GetRequiredService<IEmailSendingStrategy<CheckHealthReportEmailData>>();

        /// <summary>
        /// Resolves the strategy for UnblockNIDEmailData. Swapping the data type is enough to make
        /// the container look up a different registration.
        /// </summary>
        public static IEmailSendingStrategy<UnblockNIDEmailData> GetUnblockNIDEmailEmailStrategy(this IServiceProvider services)
          => services.GetRequiredService<IEmailSendingStrategy<UnblockNIDEmailData>>();

        public static IEmailSendingStrategy<SIMOrderSummaryEmailData> GetSIMOrderSummaryEmailStrategy(this IServiceProvider services)
        => services.GetRequiredService<IEmailSendingStrategy<SIMOrderSummaryEmailData>>();

        public static IEmailSendingStrategy<RedeemBenefitEmailData> GetRedeemBenefitEmailStrategy(this IServiceProvider services)
          => services.GetRequiredService<IEmailSendingStrategy<RedeemBenefitEmailData>>();

        /// <summary>
        /// Despite the name ending in EmailData, this returns the email-sending strategy for
        /// FailedLoginAttemptEmailData, not a data object.
        /// </summary>
        public static IEmailSendingStrategy<FailedLoginAttemptEmailData> GetFailedLoginAttemptEmailData(this IServiceProvider services)
          => services.GetRequiredService<IEmailSendingStrategy<FailedLoginAttemptEmailData>>();

        public static IEmailSendingStrategy<EContractPdfEmailData> GetEContractPdfEmailStrategy(this IServiceProvider services)
        => services.GetRequiredService<IEmailSendingStrategy<EContractPdfEmailData>>();

        public static IEmailSendingStrategy<ShopOrderSummaryEmailData> GetShopOrderSummaryEmailStrategy(this IServiceProvider services)
        => services.GetRequiredService<IEmailSendingStrategy<ShopOrderSummaryEmailData>>();
        
        /// <summary>
        /// Uses a block body instead of an expression, but it behaves the same as the
        /// expression-bodied getters above.
        /// </summary>
        public static IEmailSendingStrategy<OrderReminderEmailData> GetOrderReminderStrategy(this IServiceProvider services)
        {
            return services.GetRequiredService<IEmailSendingStrategy<OrderReminderEmailData>>();
        }

        public static IEmailSendingStrategy<OrderCancellationEmailData> GetOrderCancellationStrategy(this IServiceProvider services)
        {
            return services.GetRequiredService<IEmailSendingStrategy<OrderCancellationEmailData>>();
        }

        /// <summary>
        /// Resolves the strategy for SimOrderReportEmailData. This is a separate closed generic
        /// from the SIMOrderSummaryEmailData strategy above and needs its own match in the
        /// container.
        /// </summary>
        public static IEmailSendingStrategy<SimOrderReportEmailData> GetSimOrderReportStrategy(this IServiceProvider services)
         => services.GetRequiredService<IEmailSendingStrategy<SimOrderReportEmailData>>();
        /// <summary>
        /// Resolves the mobile verification repository through the same required lookup.
        /// </summary>
        public static IMobileVerificationRepository GetMobileVerificationRepository(this IServiceProvider services)
         => services.GetRequiredService<IMobileVerificationRepository>();
        public static IPopUpRepository GetPopUpRepository(this IServiceProvider services)
         => services.GetRequiredService<IPopUpRepository>();

        /// <summary>
        /// The SMS strategy is a single non-generic interface, unlike the email strategies. One
        /// registration therefore serves every caller of this getter.
        /// </summary>
        public static IOrderSmsStrategy GetOrderSmsStrategy(this IServiceProvider services)
        => services.GetRequiredService<IOrderSmsStrategy>();

        /// <summary>
        /// Resolves ConfigurationSettings itself. This needs a registration of that class, which is
        /// separate from the IOptions&lt;ConfigurationSettings&gt; wrapper resolved by
        /// GetConfigurationSettings further down.
        /// </summary>
        public static ConfigurationSettings GetConfig(this IServiceProvider services)
        => services.GetRequiredService<ConfigurationSettings>();

        /// <summary>
        /// Returns the registered RNGCryptoServiceProvider instance. The type is IDisposable, so
        /// the container disposes any instance it created when that instance's lifetime ends;
        /// callers should not dispose it themselves.
        /// </summary>
        public static RNGCryptoServiceProvider GetRngCrypto(this IServiceProvider service)
        => service.GetRequiredService<RNGCryptoServiceProvider>();
        
        /// <summary>
        /// Resolves the random generator service contract. Whether it uses the provider above
        /// depends on its registered implementation, which is not visible here.
        /// </summary>
        public static IRandomGeneratorService GetRandomGeneratorService(this IServiceProvider services)
         => services.GetRequiredService<IRandomGeneratorService>();

        /// <summary>
        /// Returns the options wrapper, not the settings object; callers read .Value to reach the
        /// settings. The options system builds that value once per IOptions instance, so this path
        /// and GetConfig may hand back different objects.
        /// </summary>
        public static IOptions<ConfigurationSettings> GetConfigurationSettings(this IServiceProvider services)
           => services.GetRequiredService<IOptions<ConfigurationSettings>>();

        /// <summary>
        /// IoutgoingLogEntryService, with a lowercase o, is a service contract separate from
        /// IOutgoingLogEntryRepository above. Each needs its own registration.
        /// </summary>
        public static IoutgoingLogEntryService GetOutgoingLogEntryService(this IServiceProvider services)
        => services.GetRequiredService<IoutgoingLogEntryService>();

        public static IClientDeviceDetailsRepository GetClientDeviceDetailsRepository(this IServiceProvider services)
        => services.GetRequiredService<IClientDeviceDetailsRepository>();

        /// <summary>
        /// The call-screen interface and the call-screen details interface that follows are two
        /// separate registrations.
        /// </summary>
        public static ICallScreenRepository GetCallScreenRepository(this IServiceProvider services)
        => services.GetRequiredService<ICallScreenRepository>();

        public static ICallScreenDetailsRepository GetCallScreenDetailsRepository(this IServiceProvider services)
        => services.GetRequiredService<ICallScreenDetailsRepository>();

        public static ISocialMediaLookupRepository GetSocialMediaLookupRepository(this IServiceProvider services)
        => services.GetRequiredService<ISocialMediaLookupRepository>();

        /// <summary>
        /// Line termination and its reasons are resolved through two separate interfaces. A caller
        /// that needs both must make both calls.
        /// </summary>
        public static ILineTerminationRepository GetLineTerminationRepository(this IServiceProvider services)
        => services.GetRequiredService<ILineTerminationRepository>();

        public static ILineTerminationReasonRepository GetLineTerminationReasonRepository(this IServiceProvider services)
        => services.GetRequiredService<ILineTerminationReasonRepository>();

        public static IPostpondedCreditLimitRepository GetPostpondedCreditLimitRepository(this IServiceProvider services)
         => services.GetRequiredService<IPostpondedCreditLimitRepository>();

        /// <summary>
        /// This getter and the next two resolve three separate acquisition promo code contracts:
        /// the codes, their log and their offers. A missing registration for any one of them throws
        /// only when that particular getter is called.
        /// </summary>
        public static IAcquisitionPromoCodeRepository GetAcquisitionPromoCodeRepository(this IServiceProvider services)
         => services.GetRequiredService<IAcquisitionPromoCodeRepository>();

        public static IAcquisitionPromoCodeLogRepository GetAcquisitionPromoCodeLogRepository(this IServiceProvider services)
         => services.GetRequiredService<IAcquisitionPromoCodeLogRepository>();

        public static IAcquisitionPromoCodeOffersRepository GetAcquisitionPromoCodeOffersRepository(this IServiceProvider services)
         => services.GetRequiredService<IAcquisitionPromoCodeOffersRepository>();

        /// <summary>
        /// Resolves the temporary line suspension repository, with the same throw-if-unregistered
        /// behaviour as every other getter in this class.
        /// </summary>
        public static ILineTempSuspensionRepository GetLineTempSuspensionRepository(this IServiceProvider services)
         => services.GetRequiredService<ILineTempSuspensionRepository>();




    }
    
}

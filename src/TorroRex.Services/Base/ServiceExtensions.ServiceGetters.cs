/*
 * Resolves the application's service contracts from a dependency-injection container, with one
 * extension method on IServiceProvider per contract. Each method makes a single GetRequiredService
 * call for one interface, so callers can write provider.GetUserService() instead of naming the
 * generic type. Nothing is stored here. How the interface was registered decides which
 * implementation comes back and whether it is new or shared. The methods have no dependencies on
 * each other and can be called in any order, any number of times.
 */
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Exporting.Contracts;
using TorroRex.Services.Services;
using TorroRex.Services.Services.Contracts;
using System;

namespace TorroRex.Services.Base
{
    public static partial class ServiceExtensions
    {
        /// <summary>
        /// GetRequiredService throws InvalidOperationException when nothing is registered for the
        /// interface; it never returns null. For example, if IUserService was never added to the
        /// service collection, this call fails when it runs, not when the application starts. Code
        /// that must work without the service would have to call GetService&lt;IUserService&gt;()
        /// and check for null instead.
        /// </summary>
        public static IUserService GetUserService(this IServiceProvider services)
        {
            // No argument checks are done here. A null provider is passed straight to
            // GetRequiredService, which throws ArgumentNullException. Because this is an extension
            // method, even services.GetUserService() on a null reference reaches that check rather
            // than failing with a NullReferenceException at the call site.
            return services.GetRequiredService<IUserService>();
        }

        public static ISessionTokenService GetSessionTokenService(this IServiceProvider services)
        {
            // If ISessionTokenService was registered more than once, GetRequiredService returns
            // the last registration. For example, adding implementation A and then implementation
            // B makes this method return B. GetServices<ISessionTokenService>() is the only way to
            // get both.
            return services.GetRequiredService<ISessionTokenService>();
        }

        public static IRngService GetRngService(this IServiceProvider services)
        {
            // Whether two calls return the same object depends on how the interface was
            // registered. A transient registration builds a new IRngService on every call. A
            // scoped one returns one instance per scope, and a singleton returns one instance for
            // the whole container. This method does not change any of that.
            return services.GetRequiredService<IRngService>();
        }

        public static IAuthService GetAuthService(this IServiceProvider services)
        {
            // The container owns the instances it creates. Disposable transient and scoped objects
            // are disposed when their scope ends, and singletons are disposed when the root
            // provider is disposed. A caller that disposes the returned IAuthService itself may
            // break other code that shares the same instance.
            return services.GetRequiredService<IAuthService>();
        }

        public static IPasswordService GetPasswordService(this IServiceProvider services)
        {
            // Resolving the interface also builds the implementation's whole constructor
            // dependency graph. Any exception thrown while constructing those objects comes out of
            // this call, so a failure shown here may come from a nested dependency rather than
            // from the password service itself.
            return services.GetRequiredService<IPasswordService>();
        }

        public static IStoreService GetStoreService(this IServiceProvider services)
        {
            // When constructor dependencies form a cycle, for example if the store service needs a
            // service that in turn needs IStoreService, GetRequiredService throws
            // InvalidOperationException instead of recursing forever.
            return services.GetRequiredService<IStoreService>();
        }

        public static IStoreTypeService GetStoreTypeService(this IServiceProvider services)
        {
            // Scoped registrations should be resolved through a scope's provider. If scope
            // validation is on, resolving a scoped service from the root provider throws. If it is
            // off, the instance lives as long as the root provider does and behaves like a
            // singleton.
            return services.GetRequiredService<IStoreTypeService>();
        }

        public static IClientService GetClientService(this IServiceProvider services)
        {
            return services.GetRequiredService<IClientService>();
        }

        public static IInterestService GetInterestService(this IServiceProvider services)
        {
            return services.GetRequiredService<IInterestService>();
        }

        public static ISecondaryPlanService GetSecondaryPlanService(this IServiceProvider services)
        {
            return services.GetRequiredService<ISecondaryPlanService>();
        }

        public static IPlanTagService GetPlanTagService(this IServiceProvider services)
        {
            return services.GetRequiredService<IPlanTagService>();
        }

        public static IPlanCategoryService GetPlanCategoryService(this IServiceProvider services)
        {
            return services.GetRequiredService<IPlanCategoryService>();
        }

        public static IAttachmentService GetAttachmentService(this IServiceProvider services)
        {
            return services.GetRequiredService<IAttachmentService>();
        }

        public static INotificationService GetNotificationService(this IServiceProvider services)
        {
            return services.GetRequiredService<INotificationService>();
        }

        /// <summary>
        /// This contract comes from the exporting contracts namespace, not the general services
        /// contracts. The lookup itself works exactly like the other getters.
        /// </summary>
        public static IExcelExportService GetExcelExportService(this IServiceProvider services)
        {
            return services.GetRequiredService<IExcelExportService>();
        }

        public static IOTPCodeService GetOTPCodeService(this IServiceProvider services)
        {
            return services.GetRequiredService<IOTPCodeService>();
        }

        public static IClientInterestService GetClientInterestService(this IServiceProvider services)
        {
            return services.GetRequiredService<IClientInterestService>();
        }

        public static IBenefitService GetBenefitService(this IServiceProvider services)
        {
            return services.GetRequiredService<IBenefitService>();
        }

        /// <summary>
        /// Resolves IBenefitValidationPickupStrategy even though the method is named
        /// GetBenefitValidationStrategy. Callers get whatever implementation is registered for that
        /// pickup-strategy interface.
        /// </summary>
        public static IBenefitValidationPickupStrategy GetBenefitValidationStrategy(this IServiceProvider services)
        {
            return services.GetRequiredService<IBenefitValidationPickupStrategy>();
        }

        public static IBenefitAttachmentService GetBenefitAttachmentService(this IServiceProvider services)
        {
            return services.GetRequiredService<IBenefitAttachmentService>();
        }

        public static IRedeemedBenefitService GetRedeemedBenefitService(this IServiceProvider services)
        {
            return services.GetRequiredService<IRedeemedBenefitService>();
        }

        public static IEmailService GetEmailService(this IServiceProvider services)
        {
            return services.GetRequiredService<IEmailService>();
        }

        public static ITagService GetTagService(this IServiceProvider services)
        {
            return services.GetRequiredService<ITagService>();
        }

        public static IAppVersionService GetAppVersionService(this IServiceProvider services)
        {
            return services.GetRequiredService<IAppVersionService>();
        }

        public static IGlobalSettingsService GetGlobalSettingsService(this IServiceProvider services)
        {
            return services.GetRequiredService<IGlobalSettingsService>();
        }

        public static IEmailVerficationService GetEmailVerficationService(this IServiceProvider services)
        {
            return services.GetRequiredService<IEmailVerficationService>();
        }

        public static IEContractService GetEContractService(this IServiceProvider services)
        {
            return services.GetRequiredService<IEContractService>();
        }

        public static IPdfService GetPdfService(this IServiceProvider services)
        {
            return services.GetRequiredService<IPdfService>();
        }

        public static IWebsiteMetadataService GetWebsiteMetadataService(this IServiceProvider services)
        {
            return services.GetRequiredService<IWebsiteMetadataService>();
        }

        public static IMailChimpService GetMailChimpService(this IServiceProvider services)
        {
            return services.GetRequiredService<IMailChimpService>();
        }

        public static IHyperPayService GetHyperPayService(this IServiceProvider services)
        {
            return services.GetRequiredService<IHyperPayService>();
        }

        public static IClientPlanService GetClientPlanService(this IServiceProvider services)
        {
            return services.GetRequiredService<IClientPlanService>();
        }

        public static ITransferDenominationService GetTransferDenominationService(this IServiceProvider services)
        {
            return services.GetRequiredService<ITransferDenominationService>();
        }

        public static IRefundRequestService GetRefundRequestService(this IServiceProvider services)
        {
            return services.GetRequiredService<IRefundRequestService>();
        }

        public static IEntertainmentService GetEntertainmentService(this IServiceProvider services)
        {
            return services.GetRequiredService<IEntertainmentService>();
        }

        public static ISimCardService GetSimCardService(this IServiceProvider services)
        {
            return services.GetRequiredService<ISimCardService>();
        }

        public static IClientDeviceDetailsService GetClientDeviceDetailsService(this IServiceProvider services)
        {
            return services.GetRequiredService<IClientDeviceDetailsService>();
        }

        public static ICallScreenService GetCallScreenService(this IServiceProvider services)
        {
            return services.GetRequiredService<ICallScreenService>();
        }

        public static ISocialMediaLookupService GetSocialMediaLookupService(this IServiceProvider services)
        {
            return services.GetRequiredService<ISocialMediaLookupService>();
        }

        /// <summary>
        /// The method name leaves out "Line", but the type resolved is ILineTempSuspensionService.
        /// It is a separate contract from ILineTerminationService, which the next getter resolves.
        /// </summary>
        public static ILineTempSuspensionService GetTempSuspensionService(this IServiceProvider services)
        {
            return services.GetRequiredService<ILineTempSuspensionService>();
        }

        public static ILineTerminationService GetLineTerminationService(this IServiceProvider services)
        {
            return services.GetRequiredService<ILineTerminationService>();
        }

        public static ILineTerminationReasonService GetLineTerminationReasonService(this IServiceProvider services)
        {
            return services.GetRequiredService<ILineTerminationReasonService>();
        }

        public static IAbsherService GetAbsherService(this IServiceProvider services)
        {
            return services.GetRequiredService<IAbsherService>();
        }

        /// <summary>
        /// Resolves a repository contract imported from the repositories contracts namespace rather
        /// than a service. Callers that use it bypass whatever service sits over that repository,
        /// so the repository must be registered in the same container as the services.
        /// </summary>
        public static IAbsherTokenProcessRepository GetAbsherTokenProcessRepository(this IServiceProvider services)
        {
            return services.GetRequiredService<IAbsherTokenProcessRepository>();
        }

        public static IInventoryHuaweiService GetInventoryHuaweiService(this IServiceProvider services)
        {
            return services.GetRequiredService<IInventoryHuaweiService>();
        }

        public static IRechargeHuaweiService GetRechargeHuaweiService(this IServiceProvider services)
        {
            return services.GetRequiredService<IRechargeHuaweiService>();
        }

        public static IPickEsimService GetPickEsimService(this IServiceProvider services)
        {
            return services.GetRequiredService<IPickEsimService>();
        }

        public static IChangeCustomerProfileService GetChangeCustomerProfileService(this IServiceProvider services)
        {
            return services.GetRequiredService<IChangeCustomerProfileService>();
        }

        public static IOfferingHuaweiService GetOfferingHuaweiService(this IServiceProvider services)
        {
            return services.GetRequiredService<IOfferingHuaweiService>();
        }

        public static ICustomerHuaweiService GetCustomerHuaweiService(this IServiceProvider services)
        {
            return services.GetRequiredService<ICustomerHuaweiService>();
        }

        public static ISubscriberHuaweiService GetSubscriberHuaweiService(this IServiceProvider services)
        {
            return services.GetRequiredService<ISubscriberHuaweiService>();
        }

        /// <summary>
        /// Resolves IHuaweiOrderService, whose name puts "Huawei" before "Order", unlike the method
        /// name GetOrderHuaweiService.
        /// </summary>
        public static IHuaweiOrderService GetOrderHuaweiService(this IServiceProvider services)
        {
            return services.GetRequiredService<IHuaweiOrderService>();
        }

        public static IUtilityHuaweiService GetUtilityHuaweiService(this IServiceProvider services)
        {
            return services.GetRequiredService<IUtilityHuaweiService>();
        }

        public static IBillingHuaweiService GetBillingHuaweiService(this IServiceProvider services)
        {
            return services.GetRequiredService<IBillingHuaweiService>();
        }

        public static IAccountHuaweiService GetAccountHuaweiService(this IServiceProvider services)
        {
            return services.GetRequiredService<IAccountHuaweiService>();
        }

        public static IFreeUnitService GetFreeUnitService(this IServiceProvider services)
        {
            return services.GetRequiredService<IFreeUnitService>();
        }

        /// <summary>
        /// Resolves IAccountsReceivablesHuaweiService, the same interface that
        /// GetAccountsReceivablesHuaweiService resolves further down. Both calls therefore follow
        /// one registration: with a singleton or scoped lifetime they return the same instance
        /// within a scope, and with a transient lifetime each call returns a new one.
        /// </summary>
        public static IAccountsReceivablesHuaweiService GetArHuaweiService(this IServiceProvider services)
        {
            return services.GetRequiredService<IAccountsReceivablesHuaweiService>();
        }

        public static IEsimInformationService GetEsimInformationService(this IServiceProvider services)
        {
            return services.GetRequiredService<IEsimInformationService>();
        }

        public static IPromissoryNoteService GetPromissoryNoteService(this IServiceProvider services)
        {
            return services.GetRequiredService<IPromissoryNoteService>();
        }

        /// <summary>
        /// Resolves IEInvoiceService under the shorter name GetInvoiceService. Callers looking for
        /// the interface by name will find this getter only through its return type.
        /// </summary>
        public static IEInvoiceService GetInvoiceService(this IServiceProvider services)
        {
            return services.GetRequiredService<IEInvoiceService>();
        }

        public static ISmsService GetSmsService(this IServiceProvider services)
        {
            return services.GetRequiredService<ISmsService>();
        }
        public static ICarouselEntityService GetCarouselEntityService(this IServiceProvider services)
        {
            return services.GetRequiredService<ICarouselEntityService>();
        }
        public static IMappingService GetMappingService(this IServiceProvider services)
        {
            return services.GetRequiredService<IMappingService>();
        }
        public static IClientAddressService GetClientAddressService(this IServiceProvider services)
        {
            return services.GetRequiredService<IClientAddressService>();
        }
        public static IFAQService GetFAQService(this IServiceProvider services)
        {
            return services.GetRequiredService<IFAQService>();
        }
        public static IFAQTagService GetFAQTagService(this IServiceProvider services)
        {
            return services.GetRequiredService<IFAQTagService>();
        }
        public static INumberPortabilityService GetNumberPortabilityService(this IServiceProvider services)
        {
            return services.GetRequiredService<INumberPortabilityService>();
        }
        public static IRechargeDenominationService GetRechargeDenominationService(this IServiceProvider services)
        {
            return services.GetRequiredService<IRechargeDenominationService>();
        }
        public static IDeliveryOTOService GetDeliveryOTOService(this IServiceProvider services)
        {
            return services.GetRequiredService<IDeliveryOTOService>();
        }
        public static IOnboardingService GetOnboardingService(this IServiceProvider services)
        {
            return services.GetRequiredService<IOnboardingService>();
        }
        public static IPrimaryPlanService GetPrimaryPlanService(this IServiceProvider services)
        {
            return services.GetRequiredService<IPrimaryPlanService>();
        }
        public static IEncryptionService GetEncryptionService(this IServiceProvider services)
        {
            return services.GetRequiredService<IEncryptionService>();
        }
        public static IRoamingTariffService GetRoamingTariffService(this IServiceProvider services)
        {
            return services.GetRequiredService<IRoamingTariffService>();
        }
        public static IContactUsService GetContactUsService(this IServiceProvider services)
        {
            return services.GetRequiredService<IContactUsService>();
        }
        public static ICareerVacancyService GetCareerVacancyService(this IServiceProvider services)
        {
            return services.GetRequiredService<ICareerVacancyService>();
        }

        /// <summary>
        /// Same lookup as GetArHuaweiService above, under a longer name. A change to the
        /// accounts-receivables registration affects both methods together.
        /// </summary>
        public static IAccountsReceivablesHuaweiService GetAccountsReceivablesHuaweiService(this IServiceProvider services)
        {
            return services.GetRequiredService<IAccountsReceivablesHuaweiService>();
        }

        public static IMeasureUnitService GetMeasureUnitService(this IServiceProvider services)
        {
            return services.GetRequiredService<IMeasureUnitService>();
        }
        public static IEarlyAccessCodeService GetEarlyAccessCodeService(this IServiceProvider services)
        {
            return services.GetRequiredService<IEarlyAccessCodeService>();
        }
        public static IOtoOrderService GetOtoOrderService(this IServiceProvider services)
        {
            return services.GetRequiredService<IOtoOrderService>();
        }
        public static IDeepLinkingService GetDeepLinkingService(this IServiceProvider services)
        {
            return services.GetRequiredService<IDeepLinkingService>();
        }
        public static INationalityService GetNationalityService(this IServiceProvider services)
        {
            return services.GetRequiredService<INationalityService>();
        }
       /// <summary>
       /// Resolves IProductService with the same lookup as every other getter here, so it needs a
       /// registration just like the services declared before it.
       /// </summary>
       public static IProductService GetProductService(this IServiceProvider services)
        {
            return services.GetRequiredService<IProductService>();
        }
       public static IThirdPartyErrorService GetThirdPartyErrorService(this IServiceProvider services)
        {
            return services.GetRequiredService<IThirdPartyErrorService>();
        }
        /// <summary>
        /// An operator service that is not registered makes this call throw
        /// InvalidOperationException the first time a caller reaches it, which may be long after
        /// startup.
        /// </summary>
        public static IOperatorService GetOperatorService(this IServiceProvider services)
        {
            return services.GetRequiredService<IOperatorService>();
        }
        public static IOfferService GetOfferService(this IServiceProvider services)
        {
            return services.GetRequiredService<IOfferService>();
        }
        /// <summary>
        /// Resolves IHealthService on demand only when called. Calling it from any code path makes
        /// that code depend on the registration being present.
        /// </summary>
        public static IHealthService GetHealthService(this IServiceProvider services)
        {
            return services.GetRequiredService<IHealthService>();
        }
        public static IBlacklistedNationalIDService GetBlacklistedNationalIDService(this IServiceProvider services)
        {
            return services.GetRequiredService<IBlacklistedNationalIDService>();
        }
        public static ICountryService GetCountryService(this IServiceProvider services)
        {
            return services.GetRequiredService<ICountryService>();
        }
        public static ICountryCodeService GetCountryCodeService(this IServiceProvider services)
        {
            return services.GetRequiredService<ICountryCodeService>();
        }
        public static ICommitmentService GetCommitmentService(this IServiceProvider services)
        {
            return services.GetRequiredService<ICommitmentService>();
        }
        /// <summary>
        /// Resolves ISecurityPINService. The container returns the object whole and does nothing
        /// with PIN values itself.
        /// </summary>
        public static ISecurityPINService GetSecurityPINService(this IServiceProvider services)
        {
            return services.GetRequiredService<ISecurityPINService>();
        }
        public static IESimInstallationInstructionService GetESimInstallationInstructionService(this IServiceProvider services)
        {
            return services.GetRequiredService<IESimInstallationInstructionService>();
        }
        public static IArchivingLogsService GetArchivingLogsService(this IServiceProvider services)
        {
            return services.GetRequiredService<IArchivingLogsService>();
        }
        public static IBillFilesSettingsService GetBillFilesSettingsService(this IServiceProvider services)
        {
            return services.GetRequiredService<IBillFilesSettingsService>();
        }
        /// <summary>
        /// Resolves IValueAddedService although the method is named GetVoiceMailService. Any
        /// IValueAddedService registration is returned, whatever it handles.
        /// </summary>
        public static IValueAddedService GetVoiceMailService(this IServiceProvider services)
        {
            return services.GetRequiredService<IValueAddedService>();
        }
        public static ISimReplacementService GetSimReplacementService(this IServiceProvider services)
        {
            return services.GetRequiredService<ISimReplacementService>();
        }
        public static ISharedBenefitsService GetSharedBenefitsService(this IServiceProvider services)
        {
            return services.GetRequiredService<ISharedBenefitsService>();
        }
        public static IInternationalTransferService GetInternationalTransferService(this IServiceProvider services)
        {
            return services.GetRequiredService<IInternationalTransferService>();
        }
        /// <summary>
        /// A new getter added to this class must have its interface registered in the container.
        /// Otherwise the failure appears only when the getter is first called, because nothing here
        /// checks registrations ahead of time.
        /// </summary>
        public static IPromoOffersService GetPromoOffersService(this IServiceProvider services)
        {
            return services.GetRequiredService<IPromoOffersService>();
        }
    }
}

/*
 * Gives any code that holds an IServiceProvider one named extension method per service,
 * order-creator and repository contract, and each method is a single GetRequiredService call for
 * that interface. Nothing here registers types or keeps state. Every call goes back to the
 * provider, so whether two calls return the same instance depends only on the lifetime the
 * contract was registered with. Because GetRequiredService throws InvalidOperationException when
 * no registration matches, a missing registration shows up at the first call of the matching
 * method rather than as a null. The class is partial, so these members share one static class with
 * the other ServiceExtensions parts.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Services.Contracts.Semati;
using TorroRex.Entities.API.Models.OTOModels.DTO;


namespace TorroRex.Services.Base
{
    public static partial class ServiceExtensions
    {
        #region Services
        /// <summary>
        /// Like every method in this class, this fails fast: if IITGService is not registered,
        /// GetRequiredService throws InvalidOperationException rather than returning null. Callers
        /// therefore need no null check, but they must run only after the container has been built
        /// with this registration.
        /// </summary>
        public static IITGService GetITGService(this IServiceProvider services) { return services.GetRequiredService<IITGService>(); }

        /// <summary>
        /// The method adds nothing beyond the generic call, so
        /// services.GetRequiredService&lt;IT2Service&gt;() and services.GetT2Service() return the
        /// same result for the same provider.
        /// </summary>
        public static IT2Service GetT2Service(this IServiceProvider services) { return services.GetRequiredService<IT2Service>(); }

        public static IAcquisitionPromoCodeService GetAcquisitionPromoCodeService(this IServiceProvider services) { return services.GetRequiredService<IAcquisitionPromoCodeService>(); }

        public static IPromoCodeService GetPromoCodeService(this IServiceProvider services) { return services.GetRequiredService<IPromoCodeService>(); }

        public static IDingInternationalTransferService GetDingInternationalTransferService(this IServiceProvider services) { return services.GetRequiredService<IDingInternationalTransferService>(); }

        public static IWBKService GetWBKService(this IServiceProvider services) { return services.GetRequiredService<IWBKService>(); }

        /// <summary>
        /// The resolved contract is IAlhilaService, although the method name reads differently, so
        /// look for registrations of IAlhilaService when tracing what this returns.
        /// </summary>
        public static IAlhilaService GetAlhilaferService(this IServiceProvider services) { return services.GetRequiredService<IAlhilaService>(); }

        public static IBlueHuaweiService GetBlueHuaweiService(this IServiceProvider services) { return services.GetRequiredService<IBlueHuaweiService>(); }

        /// <summary>
        /// This resolves a repository contract even though it sits in the services region; the
        /// #region grouping is only layout and does not affect resolution.
        /// </summary>
        public static IDingProvidersRepository GetDingProvidersRepository(this IServiceProvider services) { return services.GetRequiredService<IDingProvidersRepository>(); }
        public static IHeroPackageRepository GetHeroPackageRepository(this IServiceProvider services) { return services.GetRequiredService<IHeroPackageRepository>(); }

        /// <summary>
        /// The repository above and this service are separate registrations, and resolving one does
        /// not resolve or share state with the other unless their registrations wire them together.
        /// </summary>
        public static IHeroPackageService GetHeroPackageService(this IServiceProvider services) { return services.GetRequiredService<IHeroPackageService>(); }

        public static IRoamingDetailsRepository GetRoamingDetailsRepository(this IServiceProvider services) { return services.GetRequiredService<IRoamingDetailsRepository>(); }

        public static IRoamingDetailsService GetRoamingDetailsService(this IServiceProvider services) { return services.GetRequiredService<IRoamingDetailsService>(); }

        public static IPopUpService GetPopUpService(this IServiceProvider services) { return services.GetRequiredService<IPopUpService>(); }

        /// <summary>
        /// Returns the factory contract itself, not any of the typed creators below; each creator
        /// is resolved through its own method.
        /// </summary>
        public static IOrderFactory GetOrderFactory(this IServiceProvider services) { return services.GetRequiredService<IOrderFactory>(); }

        /// <summary>
        /// Order creators are keyed by both type arguments of the closed generic. For example, this
        /// call finds only a registration of IOrderCreator&lt;CreateDeliveryOrderModel,
        /// SimOrderView&gt;. A registration with the same model but ShopOrderView as the view would
        /// not match, and the call would throw.
        /// </summary>
        public static IOrderCreator<CreateDeliveryOrderModel, SimOrderView> GetSimOrderCreator(this IServiceProvider services) { return services.GetRequiredService<IOrderCreator<CreateDeliveryOrderModel, SimOrderView>>(); }

        /// <summary>
        /// This shares SimOrderView with the delivery, Blue Junior, replacement and port-in
        /// creators. The input model alone tells these registrations apart, so each model type
        /// needs its own registration.
        /// </summary>
        public static IOrderCreator<CreateExtraSimOrderModel, SimOrderView> GetExtraSimOrderCreator(this IServiceProvider services) { return services.GetRequiredService<IOrderCreator<CreateExtraSimOrderModel, SimOrderView>>(); }

        public static IOrderCreator<CreateBlueJuniorOrderModel, SimOrderView> GetBlueJuniorSimOrderCreator(this IServiceProvider services) { return services.GetRequiredService<IOrderCreator<CreateBlueJuniorOrderModel, SimOrderView>>(); }

        /// <summary>
        /// The resolved type uses CreateSimReplacmentModel exactly as spelled. A registration
        /// written with a differently spelled model type would be a different closed generic and
        /// would not satisfy this call.
        /// </summary>
        public static IOrderCreator<CreateSimReplacmentModel, SimOrderView> GetSimReplacementCreator(this IServiceProvider services) { return services.GetRequiredService<IOrderCreator<CreateSimReplacmentModel, SimOrderView>>(); }

        /// <summary>
        /// Both e-recharge creators return ERechargeOrderView. This one takes
        /// CreateERechargeOrderModel and the next takes RechargeOrderModel, so they are two
        /// distinct services that can be registered with different implementations.
        /// </summary>
        public static IOrderCreator<CreateERechargeOrderModel, ERechargeOrderView> GetERechargeCreateOrderCreator(this IServiceProvider services) { return services.GetRequiredService<IOrderCreator<CreateERechargeOrderModel, ERechargeOrderView>>(); }

        /// <summary>
        /// The resolved creator takes RechargeOrderModel as its input type, and only that type
        /// argument separates it from the creator above.
        /// </summary>
        public static IOrderCreator<RechargeOrderModel, ERechargeOrderView> GetERechargeCreateOrderAnyAmountCreator(this IServiceProvider services) { return services.GetRequiredService<IOrderCreator<RechargeOrderModel, ERechargeOrderView>>(); }

        /// <summary>
        /// This is the only creator here that returns ShopOrderView, so shop orders do not share a
        /// view type with the SIM creators.
        /// </summary>
        public static IOrderCreator<CreateShopOrderModel, ShopOrderView> GetShopOrderCreator(this IServiceProvider services) { return services.GetRequiredService<IOrderCreator<CreateShopOrderModel, ShopOrderView>>(); }

        public static IOrderCreator<CreatePortInOrderModel, SimOrderView> GetPortInOrderCreator(this IServiceProvider services) { return services.GetRequiredService<IOrderCreator<CreatePortInOrderModel, SimOrderView>>(); }

        /// <summary>
        /// This is the only creator here that returns InvoiceOrderView. Its registration is
        /// separate from every other closed IOrderCreator type.
        /// </summary>
        public static IOrderCreator<CreateInvoiceOrderModel, InvoiceOrderView> GetInvoiceOrderCreator(this IServiceProvider services) { return services.GetRequiredService<IOrderCreator<CreateInvoiceOrderModel, InvoiceOrderView>>(); }

        /// <summary>
        /// The resolved contract is IEligibilityService; the method name carries the extra word
        /// Semati, which is not part of the interface name.
        /// </summary>
        public static IEligibilityService GetEligibilitySematiService(this IServiceProvider services) { return services.GetRequiredService<IEligibilityService>(); }

        /// <summary>
        /// The resolved contract is IIndividualService; as with the method above, the method name
        /// adds Semati to the interface name.
        /// </summary>
        public static IIndividualService GetIndividualSematiService(this IServiceProvider services) { return services.GetRequiredService<IIndividualService>(); }

        public static ILoginService GetLoginService(this IServiceProvider services) { return services.GetRequiredService<ILoginService>(); }

        public static IMobileVerificationService GetMobileVerificationService(this IServiceProvider services) { return services.GetRequiredService<IMobileVerificationService>(); }

        /// <summary>
        /// The two trouble-ticket contracts here and below are different interfaces, so registering
        /// one does not make the other resolvable.
        /// </summary>
        public static ITroubleTicketsHuaweiService GetTroubleTicketsHuaweiService(this IServiceProvider services) { return services.GetRequiredService<ITroubleTicketsHuaweiService>(); }

        public static IEtisalTroubleTicketsHuaweiService GetEtisalTroubleTicketsHuaweiService(this IServiceProvider services) { return services.GetRequiredService<IEtisalTroubleTicketsHuaweiService>(); }

        public static IAdjustService GetAdjustService(this IServiceProvider services) { return services.GetRequiredService<IAdjustService>(); }

        public static IBenefitGameService GetBenefitGameService(this IServiceProvider services) { return services.GetRequiredService<IBenefitGameService>(); }

        public static ISecondaryLineService GetSecondaryLineService(this IServiceProvider services) { return services.GetRequiredService<ISecondaryLineService>(); }

        /// <summary>
        /// When IClientActivationService has dependencies of its own, they are resolved at this
        /// call as well, and a missing dependency also surfaces here as an exception from
        /// GetRequiredService.
        /// </summary>
        public static IClientActivationService GetClientActivationService(this IServiceProvider services) { return services.GetRequiredService<IClientActivationService>(); }

        public static IReferralCodeLogService GetReferralCodeLogService(this IServiceProvider services) { return services.GetRequiredService<IReferralCodeLogService>(); }

        public static IReferralCodeTermsService GetReferralCodeTermsService(this IServiceProvider services) { return services.GetRequiredService<IReferralCodeTermsService>(); }

        /// <summary>
        /// The referral methods above and this one resolve three separate contracts. The code here
        /// does not link them, so any sharing between them comes from how they are registered.
        /// </summary>
        public static IClientReferralCodeInfoService GetClientReferralCodeInfoService(this IServiceProvider services) { return services.GetRequiredService<IClientReferralCodeInfoService>(); }

        #endregion

        #region Repositories
        /// <summary>
        /// Repositories come from whichever provider the method is called on. On a scope's
        /// provider, scoped registrations give one instance per scope. On the root provider with
        /// scope validation enabled, resolving a scoped registration throws.
        /// </summary>
        public static IUserRepository GetUserRepository(this IServiceProvider services) { return services.GetRequiredService<IUserRepository>(); }

        public static ISessionTokenRepository GetSessionTokenRepository(this IServiceProvider services) { return services.GetRequiredService<ISessionTokenRepository>(); }

        public static IUserClaimRepository GetUserClaimRepository(this IServiceProvider services) { return services.GetRequiredService<IUserClaimRepository>(); }

        public static IStoreRepository GetStoreRepository(this IServiceProvider services) { return services.GetRequiredService<IStoreRepository>(); }

        /// <summary>
        /// The client repository and the client-related repositories below are separate contracts,
        /// and resolving one does not bring in the others.
        /// </summary>
        public static IClientRepository GetClientRepository(this IServiceProvider services) { return services.GetRequiredService<IClientRepository>(); }

        public static IClientMsisdnRepository GetClientMsisdnRepository(this IServiceProvider services) { return services.GetRequiredService<IClientMsisdnRepository>(); }

        public static IInterestRepository GetInterestRepository(this IServiceProvider services) { return services.GetRequiredService<IInterestRepository>(); }

        public static IClientAddressRepository GetClientAddressRepository(this IServiceProvider services) { return services.GetRequiredService<IClientAddressRepository>(); }

        public static IClientInterestRepository GetClientInterestRepository(this IServiceProvider services) { return services.GetRequiredService<IClientInterestRepository>(); }

        /// <summary>
        /// The secondary-plan and primary-plan repositories are separate interfaces. Code that
        /// needs both has to call both methods.
        /// </summary>
        public static ISecondaryPlanRepository GetSecondaryPlanRepository(this IServiceProvider services) { return services.GetRequiredService<ISecondaryPlanRepository>(); }

        public static IServiceTypeRepository GetServiceTypeRepository(this IServiceProvider services) { return services.GetRequiredService<IServiceTypeRepository>(); }

        public static IPlanTagRepository GetPlanTagRepository(this IServiceProvider services) { return services.GetRequiredService<IPlanTagRepository>(); }

        public static IPlanCategoryRepository GetPlanCategoryRepository(this IServiceProvider services) { return services.GetRequiredService<IPlanCategoryRepository>(); }

        public static IPlanCategoryTagRepository GetPlanCategoryTagRepository(this IServiceProvider services) { return services.GetRequiredService<IPlanCategoryTagRepository>(); }

        public static IAssignedSecondaryPlanTagRepository GetAssignedSecondaryPlanTagRepository(this IServiceProvider services) { return services.GetRequiredService<IAssignedSecondaryPlanTagRepository>(); }

        public static IAttachmentRepository GetAttachmentRepository(this IServiceProvider services) { return services.GetRequiredService<IAttachmentRepository>(); }

        public static INotificationRepository GetNotificationRepository(this IServiceProvider services) { return services.GetRequiredService<INotificationRepository>(); }

        public static IOTPCodeRepository GetOTPCodeRepository(this IServiceProvider services) { return services.GetRequiredService<IOTPCodeRepository>(); }

        public static IBenefitRepository GetBenefitRepository(this IServiceProvider services) { return services.GetRequiredService<IBenefitRepository>(); }

        /// <summary>
        /// The method name is GetBenefitRedeemedRepository, but it resolves
        /// IRedeemedBenefitRepository, so search by the interface name to find its registration.
        /// </summary>
        public static IRedeemedBenefitRepository GetBenefitRedeemedRepository(this IServiceProvider services) { return services.GetRequiredService<IRedeemedBenefitRepository>(); }

        public static IStoreTypeRepository GetStoreTypeRepository(this IServiceProvider services) { return services.GetRequiredService<IStoreTypeRepository>(); }

        public static ITagRepository GetTagRepository(this IServiceProvider services) { return services.GetRequiredService<ITagRepository>(); }

        public static IBenefitTagRepository GetBenefitTagRepository(this IServiceProvider services) { return services.GetRequiredService<IBenefitTagRepository>(); }

        public static IAppVersionRepository GetAppVersionRepository(this IServiceProvider services) { return services.GetRequiredService<IAppVersionRepository>(); }

        /// <summary>
        /// Calling any of these methods before the provider is built is not possible, because the
        /// extension needs an IServiceProvider instance to run on.
        /// </summary>
        public static IESimInstallationInstructionRepository GetESimInstallationInstructionRepository(this IServiceProvider services) { return services.GetRequiredService<IESimInstallationInstructionRepository>(); }

        public static ISmsPhoneNumberRepository GetSmsPhoneNumberRepository(this IServiceProvider services) { return services.GetRequiredService<ISmsPhoneNumberRepository>(); }

        public static ICarouselEntityRepository GetCarouselEntityRepository(this IServiceProvider services) { return services.GetRequiredService<ICarouselEntityRepository>(); }

        public static IMappingRepository GetMappingRepository(this IServiceProvider services) { return services.GetRequiredService<IMappingRepository>(); }

        public static ISmsMessageRepository GetSmsMessageRepository(this IServiceProvider services) { return services.GetRequiredService<ISmsMessageRepository>(); }

        /// <summary>
        /// The method name is GetErrorLogRepository, but the resolved type is
        /// IErrorLogEntryRepository, and the registration must use that full interface name.
        /// </summary>
        public static IErrorLogEntryRepository GetErrorLogRepository(this IServiceProvider services) { return services.GetRequiredService<IErrorLogEntryRepository>(); }

        public static IFAQRepository GetFAQRepository(this IServiceProvider services) { return services.GetRequiredService<IFAQRepository>(); }

        public static IFAQTagRepository GetFAQTagRepository(this IServiceProvider services) { return services.GetRequiredService<IFAQTagRepository>(); }

        public static INumberPortabilityRepository GetNumberPortabilityRepository(this IServiceProvider services) { return services.GetRequiredService<INumberPortabilityRepository>(); }

        /// <summary>
        /// This repository contract is separate from IOtoOrderRepository further down, even though
        /// both names refer to orders.
        /// </summary>
        public static IExtraSimOtoOrderRepository GetExtraSimOtoOrderRepository(this IServiceProvider services) { return services.GetRequiredService<IExtraSimOtoOrderRepository>(); }

        public static IRechargeDenominationRepository GetRechargeDenominationRepository(this IServiceProvider services) { return services.GetRequiredService<IRechargeDenominationRepository>(); }

        /// <summary>
        /// The method name is GetAccessTokenRepository, but the contract is
        /// IThirdPartyAccessTokenRepository, so search by that interface when tracing the
        /// implementation.
        /// </summary>
        public static IThirdPartyAccessTokenRepository GetAccessTokenRepository(this IServiceProvider services) { return services.GetRequiredService<IThirdPartyAccessTokenRepository>(); }

        /// <summary>
        /// Each call returns whatever the container gives under the registration's lifetime, so a
        /// transient registration would give a new settings repository on every call.
        /// </summary>
        public static IGlobalSettingsRepository GetGlobalSettingsRepository(this IServiceProvider services) { return services.GetRequiredService<IGlobalSettingsRepository>(); }

        public static IOtoOrderRepository GetOtoOrderRepository(this IServiceProvider services) { return services.GetRequiredService<IOtoOrderRepository>(); }

        public static IPrimaryPlanRepository GetPrimaryPlanRepository(this IServiceProvider services) { return services.GetRequiredService<IPrimaryPlanRepository>(); }

        public static IFreeUnitRepository GetFreeUnitRepository(this IServiceProvider services) { return services.GetRequiredService<IFreeUnitRepository>(); }

        /// <summary>
        /// The payment repository is resolved like the others, with no caching here. Repeated calls
        /// rely entirely on the container for instance reuse.
        /// </summary>
        public static IPaymentRepository GetPaymentRepository(this IServiceProvider services) { return services.GetRequiredService<IPaymentRepository>(); }

        public static IRoamingTariffRepository GetRoamingTariffRepository(this IServiceProvider services) { return services.GetRequiredService<IRoamingTariffRepository>(); }

        public static ICareerVacancyRepository GetCareerVacancyRepository(this IServiceProvider services) { return services.GetRequiredService<ICareerVacancyRepository>(); }

        public static IMeasureUnitRepository GetMeasureUnitRepository(this IServiceProvider services) { return services.GetRequiredService<IMeasureUnitRepository>(); }

        /// <summary>
        /// This is the last accessor in this part of the class. A new contract added here must also
        /// be registered with the container, or this kind of call throws at runtime.
        /// </summary>
        public static IEarlyAccessCodeRepository GetEarlyAccessCodeRepository(this IServiceProvider services) { return services.GetRequiredService<IEarlyAccessCodeRepository>(); }

        #endregion
    }
}

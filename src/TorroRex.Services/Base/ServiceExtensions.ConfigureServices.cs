/*
 * Wires the application's services, repositories, order creators, email and SMS strategies and IP
 * rate limiting into the dependency injection container through one extension method on
 * IServiceCollection. Most entries are scoped, so one instance is shared inside a scope (a request
 * in ASP.NET Core) and released when the scope ends. A few shared pieces are singletons, and the
 * data store is transient. Nothing is built here: the method only adds descriptors, and the host
 * builds the provider later, so the order of registrations does not limit what may depend on what.
 * The configuration root is read only for the rate-limit options, and the same collection is
 * returned for chaining.
 */
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;


using TorroRex.Repositories.Repositories;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Repositories.Repositories.Plans;
using AspNetCoreRateLimit;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Polly.Extensions.Http;

using TorroRex.API.Attributes;
using TorroRex.Services.Exporting;
using TorroRex.Services.Exporting.Contracts;
using TorroRex.Services.Services;
using TorroRex.Services.Services.Benefits;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Services.Orders;
using TorroRex.Services.Strategies.Base.Contracts;
using TorroRex.Services.Strategies.Email;
using TorroRex.Services.Strategies.Sms;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Services.Services.Semati;
using TorroRex.Repositories;
using System.Security.Cryptography;


namespace TorroRex.Services.Base
{
    public static partial class ServiceExtensions
    {

        /// <summary>
        /// Call this once while the host is being set up, before the service provider is built.
        /// Each AddScoped, AddSingleton or AddTransient call appends a descriptor, so a second call
        /// would register every mapping again. The config argument is used only to bind the
        /// "IpRateLimiting" section near the end.
        /// </summary>
        public static IServiceCollection ConfigureServices(this IServiceCollection services, IConfigurationRoot config)
        {
            // Application service registrations start here. Each maps a contract to one
            // implementation with a scoped lifetime. A controller and the services it calls during
            // one request therefore get the same instance of, say, IUserService, and state held in
            // that instance lasts no longer than the request.
            services.AddScoped<IEmailVerficationService, EMailVerificationService>();
            services.AddScoped<IUserService, UserService>();
            services.AddScoped<ISessionTokenService, SessionTokenService>();
            services.AddScoped<IRngService, RngService>();
            services.AddScoped<IAuthService, AuthService>();
            services.AddScoped<IPasswordService, PasswordService>();
            services.AddScoped<IStoreService, StoreService>();
            services.AddScoped<IStoreTypeService, StoreTypeService>();
            // ClientService is written with its full namespace so the mapping names
            // TorroRex.Services.Services.ClientService exactly, whatever other ClientService types
            // the imported namespaces may bring in.
            services.AddScoped<IClientService, TorroRex.Services.Services.ClientService>();
            services.AddScoped<IInterestService, InterestService>();
            services.AddScoped<ISecondaryPlanService, SecondaryPlanService>();
            services.AddScoped<IPlanTagService, PlanTagService>();
            services.AddScoped<IPlanCategoryService, PlanCategoryService>();
            services.AddScoped<INotificationService, NotificationService>();
            services.AddScoped<IExcelExportService, ExcelExportService>();
            services.AddScoped<IAttachmentService, AttachmentService>();
            services.AddScoped<IOTPCodeService, OTPCodeService>();
            services.AddScoped<IClientAddressService, ClientAddressService>();
            services.AddScoped<IClientInterestService, ClientInterestService>();
            services.AddScoped<IBenefitService, BenefitService>();
            services.AddScoped<IBenefitValidationPickupStrategy, BenefitValidationPickupStrategy>();
            services.AddScoped<IBenefitAttachmentService, BenefitAttachmentService>();
            services.AddScoped<IRedeemedBenefitService, RedeemedBenefitService>();
            services.AddScoped<IFAQService, FAQService>();
            services.AddScoped<IDeepLinkingService, DeepLinkingService>();
            services.AddScoped<IFAQTagService, FAQTagService>();
            services.AddScoped<IEmailService, EmailService>();
            services.AddScoped<ITagService, TagService>();
            services.AddScoped<IAppVersionService, AppVersionService>();
            services.AddScoped<IInventoryHuaweiService, InventoryHuaweiService>();
            services.AddScoped<ICustomerHuaweiService, CustomerHuaweiService>();
            services.AddScoped<IRechargeHuaweiService, RechargeHuaweiService>();
            services.AddScoped<IPickEsimService, PickEsimService>();
            services.AddScoped<IChangeCustomerProfileService, ChangeCustomerProfileService>();
            services.AddScoped<IOfferingHuaweiService, OfferingHuaweiService>();
            services.AddScoped<ISubscriberHuaweiService, SubscriberHuaweiService>();
            services.AddScoped<IUtilityHuaweiService, UtilityHuaweiService>();
            services.AddScoped<IHuaweiOrderService, HuaweiOrderService>();
            services.AddScoped<IBillingHuaweiService, BillingHuaweiService>();
            services.AddScoped<IAccountHuaweiService, AccountHuaweiService>();
            services.AddScoped<IMappingService, MappingService>();
            // Any consumer that asks for IPaymentService receives PayfortPaymentService.
            // IHyperPayService, registered further down, is a separate contract with its own
            // implementation, so the two are resolved independently.
            services.AddScoped<IPaymentService, PayfortPaymentService>();
            services.AddScoped<INumberPortabilityService, NumberPortabilityService>();
            services.AddScoped<ICarouselEntityService, CarouselEntityService>();
            services.AddScoped<IRechargeDenominationService, RechargeDenominationService>();
            services.AddScoped<IDeliveryOTOService, DeliveryOTOService>();
            services.AddScoped<IOnboardingService, OnboardingService>();
            services.AddScoped<IGlobalSettingsService, GlobalSettingsService>();
            services.AddScoped<IPrimaryPlanService, PrimaryPlanService>();
            services.AddScoped<IFreeUnitService, FreeUnitService>();
            services.AddScoped<ICareerVacancyService, CareerVacancyService>();
            services.AddScoped<IMeasureUnitService, MeasureUnitService>();
            services.AddScoped<IEarlyAccessCodeService, EarlyAccessCodeService>();
            services.AddScoped<IEContractService, EContractService>();
            services.AddScoped<IOtoOrderService, OtoOrderService>();
            services.AddScoped<IPdfService, PdfService>();
            services.AddScoped<INationalityService, NationalityService>();
            services.AddScoped<IProductService, ProductService>();
            services.AddScoped<IThirdPartyErrorService, ThirdPartyErrorService>();
            services.AddScoped<IOperatorService, OperatorService>();
            services.AddScoped<IWebsiteMetadataService, WebsiteMetadataService>();
            services.AddScoped<IOfferService, OfferService>();
            services.AddScoped<IHealthService, HealthService>();
            // ReportService lives in the Reports namespace, which has no using directive in this
            // file, so it is named in full here.
            services.AddScoped<IReportService, TorroRex.Services.Services.Reports.ReportService>();
            services.AddScoped<IBenefitGameService, BenefitGameService>();
            services.AddScoped<IBlacklistedNationalIDService, BlacklistedNationalIDService>();
            services.AddScoped<ICountryService, CountryService>();
            services.AddScoped<ICountryCodeService, CountryCodeService>();
            services.AddScoped<ICommitmentService, CommitmentService>();
            services.AddScoped<IMailChimpService, MailChimpService>();  
            services.AddScoped<ICountryCodeService, CountryCodeService>();
            services.AddScoped<ISecurityPINService, SecurityPINService>();
            services.AddScoped<IESimInstallationInstructionService, ESimInstallationInstructionService>();
            services.AddScoped<IHyperPayService, HyperPayService>();
            // Some repositories are registered in this service block rather than with the other
            // repositories below. Placement has no effect: all descriptors are collected before
            // the provider is built, so a service may depend on a repository registered anywhere
            // in this method.
            services.AddScoped<ICurrentClientPlanRepository, CurrentClientPlanRepository>();
            services.AddScoped<IClientPlanService, ClientPlanService>();
            services.AddScoped<ITransferDenominationService, TransferDenominationService>();
            services.AddScoped<IRefundRequestService, RefundRequestService>();
            services.AddScoped<IMobileVerificationRepository, MobileVerificationRepository>();
            services.AddScoped<IBillFilesSettingsService, BillFilesSettingsService>();
            services.AddScoped<IArchivingLogsService, ArchivingLogsService>();
            services.AddScoped<ISecondaryLineService, SecondaryLineService>();
            services.AddScoped<IEntertainmentService, EntertainmentService>();
            services.AddScoped<ISimCardService, SimCardService>();
            // The Semati contracts live in TorroRex.Services.Services.Contracts.Semati, which is
            // not imported. The contract is written in full, and so is the implementation, so both
            // sides of the mapping point at the Semati types.
            services.AddScoped<TorroRex.Services.Services.Contracts.Semati.IClientActivationService, TorroRex.Services.Services.Semati.ClientActivationService>();
            services.AddScoped<IPromoOffersService, PromoOffersService>();
            services.AddScoped<IReferralCodeLogService, ReferralCodeLogService>();
            services.AddScoped<IReferralCodeTermsService, ReferralCodeTermsService>();
            services.AddScoped<ILineTempSuspensionService, LineTempSuspensionService>();
            services.AddScoped<ILineTerminationService, LineTerminationService>();
            services.AddScoped<ILineTerminationReasonService, LineTerminationReasonService>();
            services.AddScoped<IClientReferralCodeInfoService, ClientReferralCodeInfoService>();
            services.AddScoped<IHeroPackageRepository, HeroPackageRepository>();
            services.AddScoped<IHeroPackageService, HeroPackageService>();
            services.AddScoped<IRoamingDetailsRepository, RoamingDetailsRepository>();
            services.AddScoped<IRoamingDetailsService, RoamingDetailsService>();
            services.AddScoped<IPopUpService, PopUpService>();
            // The same full qualification is used for these Semati eligibility, individual, login
            // and mobile verification services. Their unqualified contract names would not resolve
            // from this file's imports.
            services.AddScoped<TorroRex.Services.Services.Contracts.Semati.IEligibilityService, TorroRex.Services.Services.Semati.EligibilityService>();
            services.AddScoped<TorroRex.Services.Services.Contracts.Semati.IIndividualService, TorroRex.Services.Services.Semati.IndividualService>();
            services.AddScoped<TorroRex.Services.Services.Contracts.Semati.ILoginService, TorroRex.Services.Services.Semati.LoginService>();
            services.AddScoped<TorroRex.Services.Services.Contracts.Semati.IMobileVerificationService, TorroRex.Services.Services.Semati.MobileVerificationService>();
            services.AddScoped<IRoamingTariffService, RoamingTariffService>();
            services.AddScoped<IEncryptionService, EncryptionService>();
            services.AddScoped<IContactUsService, ContactUsService>();
            services.AddScoped<IAccountsReceivablesHuaweiService,AccountsReceivablesHuaweiService>();
            services.AddScoped<ITroubleTicketsHuaweiService, TroubleTicketsHuaweiService>();
            services.AddScoped<IEtisalTroubleTicketsHuaweiService, EtisalTroubleTicketsHuaweiService>();
            services.AddScoped<IAdjustService,AdjustService>();
            services.AddScoped<IValueAddedService, ValueAddedService>();
            services.AddScoped<ISharedBenefitsService, SharedBenefitsService>();
            services.AddScoped<ISimReplacementService, SimReplacementService>();
            services.AddScoped<IInternationalTransferService,InternationalTransferService>();
            services.AddScoped<IITGService, ITGService>();
            services.AddScoped<IT2Service, T2Service>();
            services.AddScoped<IEsimInformationService, EsimInformationService>();
            services.AddScoped<IPromissoryNoteService,PromissoryNoteService>();
            services.AddScoped<IEInvoiceService, EInvoiceService>();
            services.AddScoped<ITransactionHistoryViewRepository, TransactionHistoryViewRepository>();
            services.AddScoped<IItemPurchasedRepository,ItemPurchasedRepository>();
            services.AddScoped<ITransactionHistoryRepository,TransactionHistoryRepository>();
            services.AddScoped<IClientDeviceDetailsService, ClientDeviceDetailsService>();
            services.AddScoped<ICallScreenService, CallScreenService>();
            services.AddScoped<IDingInternationalTransferService, DingInternationalTransferService>();
            services.AddScoped<IWBKService, WBKService>();
			// new partner services
			services.AddScoped<IAlhilaService, PrirenoService>();
            services.AddScoped<IBlueHuaweiService, BlueHuaweiService>();

			// Infrastructure lifetimes differ on purpose. The connection factory is a singleton,
			// so one instance serves the whole application and is shared across requests and
			// threads. IDataStore is transient, so every resolution creates a new DataStore; two
			// repositories in the same request each get their own instance rather than sharing
			// one.
			services.AddSingleton<IDbConnectionFactory, DbConnectionFactory>();
            services.AddTransient<IDataStore, DataStore>();
            // Repository registrations, all scoped. Within one request, the services that take the
            // same repository share one instance of it. Each of those repository instances still
            // gets its own transient DataStore when it is created.
            services.AddScoped<IUserRepository, UserRepository>();
            services.AddScoped<ISessionTokenRepository, SessionTokenRepository>();
            services.AddScoped<IUserClaimRepository, UserClaimRepository>();
            services.AddScoped<IStoreRepository, StoreRepository>();
            services.AddScoped<IClientRepository, ClientRepository>();
            services.AddScoped<IClientMsisdnRepository, ClientMsisdnRepository>();
            services.AddScoped<IClientAddressRepository, ClientAddressRepository>();
            services.AddScoped<IInterestRepository, InterestRepository>();
            services.AddScoped<IClientInterestRepository, ClientInterestRepository>();
            services.AddScoped<INotificationRepository, NotificationRepository>();
            services.AddScoped<ISecondaryPlanRepository, SecondaryPlanRepository>();
            services.AddScoped<IPlanTagRepository, PlanTagRepository>();
            services.AddScoped<IPlanCategoryRepository, PlanCategoryRepository>();
            services.AddScoped<IAssignedSecondaryPlanTagRepository, AssignedSecondaryPlanTagRepository>();
            services.AddScoped<IPlanCategoryTagRepository, PlanCategoryTagRepository>();
            services.AddScoped<IOTPCodeRepository, OTPCodeRepository>();
            services.AddScoped<IESimInstallationInstructionRepository, ESimInstallationInstructionRepository>();
            services.AddScoped<IAttachmentRepository, AttachmentRepository>();
            services.AddScoped<IBenefitRepository, BenefitRepository>();
            services.AddScoped<IRedeemedBenefitRepository, RedeemedBenefitRepository>();
            services.AddScoped<IFAQRepository, FAQRepository>();
            services.AddScoped<IFAQTagRepository, FAQTagRepository>();
            services.AddScoped<IStoreTypeRepository, StoreTypeRepository>();
            services.AddScoped<ITagRepository, TagRepository>();
            services.AddScoped<IBenefitTagRepository, BenefitTagRepository>();
            services.AddScoped<IAppVersionRepository, AppVersionRepository>();
            services.AddScoped<ISmsPhoneNumberRepository, SmsPhoneNumberRepository>();
            services.AddScoped<ICarouselEntityRepository, CarouselEntityRepository>();
            services.AddScoped<IErrorLogEntryRepository, ErrorLogEntryRepository>();
            services.AddScoped<ISystemLogEntryRepository, SystemLogEntryRepository>();
            services.AddScoped<IMappingRepository, MappingRepository>();
            services.AddScoped<ISmsMessageRepository, SmsMessageRepository>();
            services.AddScoped<INumberPortabilityRepository, NumberPortabilityRepository>();
            services.AddScoped<IRechargeDenominationRepository, RechargeDenominationRepository>();
            services.AddScoped<IThirdPartyAccessTokenRepository,ThirdPartyAccessTokenRepository>();
            services.AddScoped<IGlobalSettingsRepository, GlobalSettingsRepository>();
            services.AddScoped<IOtoOrderRepository, OtoOrderRepository>();
            services.AddScoped<IExtraSimOtoOrderRepository, ExtraSimOtoOrderRepository>();
            services.AddScoped<IPrimaryPlanRepository, PrimaryPlanRepository>();
            services.AddScoped<IFreeUnitRepository, FreeUnitRepository>();
            services.AddScoped<IPaymentRepository, PaymentRepository>();
            services.AddScoped<IRoamingTariffRepository, RoamingTariffRepository>();
            services.AddScoped<ICareerVacancyRepository, CareerVacancyRepository>();
            services.AddScoped<IMeasureUnitRepository, MeasureUnitRepository>();
            services.AddScoped<IEarlyAccessCodeRepository, EarlyAccessCodeRepository>();
            services.AddScoped<ISecurityPINRepository, SecurityPINRepository>();
            services.AddScoped<IEContractRepository, EContractRepository>();
            services.AddScoped<INationalityRepository, NationalityRepository>();
            services.AddScoped<IDeliveryOrderDetailsRepository, DeliveryOrderDetailsRepository>();
            services.AddScoped<IPurchaseRepository, PurchaseRepository>();
            services.AddScoped<IProductRepository, ProductRepository>();
            services.AddScoped<IOperatorRepository, OperatorRepository>();
            services.AddScoped<IThirdPartyErrorRepository, ThirdPartyErrorRepository>();
            services.AddScoped<IWebsiteMetadataRepository, WebsiteMetadataRepository>();
            services.AddScoped<IOfferRepository, OfferRepository>();
            services.AddScoped<IBenefitGameRepository, BenefitGameRepository>();
            services.AddScoped<IBenefitGamePaymentRepository, BenefitGamePaymentRepository>();
            services.AddScoped<IBlacklistedNationalIDRepository, BlacklistedNationalIDRepository>();
            services.AddScoped<ICountryRepository, CountryRepository>();
            services.AddScoped<ICountryCodeRepository, CountryCodeRepository>();
            services.AddScoped<ICommitmentRepository, CommitmentRepository>();
            services.AddScoped<IServiceTypeRepository, ServiceTypeRepository>();
            services.AddScoped<IPromissoryNoteRepository, PromissoryNoteRepository>();
            // PDFAttachmentService is a service, not a repository, even though it is listed among
            // the repositories. It still resolves under IPDFAttachmentService in the same way.
            services.AddScoped<IPDFAttachmentService, PDFAttachmentService>();
            services.AddScoped<ISecondaryLineRepository, SecondaryLineRepository>();
            services.AddScoped<IPlanReplacementRepository, PlanReplacementRepository>();
            services.AddScoped<ITransferDenominationRepository, TransferDenominationRepository>();
            services.AddScoped<IBalanceTransferRepository, BalanceTransferRepository>();
            services.AddScoped<IRefundRequestRepository, RefundRequestRepository>();
            services.AddScoped<IEntertainmentRepository, EntertainmentRepository>();
            services.AddScoped<IOutgoingLogEntryRepository, OutgoingLogEntryRepository>();
            services.AddScoped<ISimCardRepository, SimCardRepository>();
            services.AddScoped<IChangePaymentTypeRepository, ChangePaymentTypeRepository>();
			services.AddScoped<ISharedBenefitsHistoryRepository, SharedBenefitsHistoryRepository>();
            services.AddScoped<ICancelPlanSubscribtionRepository, CancelPlanSubscribtionRepository>();
            services.AddScoped<IActivationTokenProcessRepository, ActivationTokenProcessRepository>();
            services.AddScoped<IChangePlanEligibilityRepository, ChangePlanEligibilityRepository>();
            services.AddScoped<ISematiTokenRepository, SematiTokenRepository>();
            services.AddScoped<IInternatationalTransferRepository, InternatationalTransferRepository>();
            services.AddScoped<ISharedBenefitsRepository, SharedBenefitsRepository>();
            services.AddScoped<ISharedBenefitsConfigurationRepository, SharedBenefitsConfigurationRepository>();
            services.AddScoped<IValueAddedServicesRepository, ValueAddedServicesRepository>();
            services.AddScoped<IRecurringPaymentRepository, RecurringPaymentRepository>();
            services.AddScoped<IDeepLinkingUrlRepository, DeepLinkingUrlRepository>();
            services.AddScoped<IClientDeviceDetailsRepository, ClientDeviceDetailsRepository>();
            services.AddScoped<ICallScreenRepository, CallScreenRepository>();
            services.AddScoped<ICallScreenDetailsRepository, CallScreenDetailsRepository>();
            services.AddScoped<ISocialMediaLookupRepository, SocialMediaLookupRepository>();
            services.AddScoped<ILineTerminationRepository, LineTerminationRepository>();
            services.AddScoped<ILineTerminationReasonRepository, LineTerminationReasonRepository>();
            services.AddScoped<IPostpondedCreditLimitRepository, PostpondedCreditLimitRepository>();
            services.AddScoped<IPromotionRepository, PromotionRepository>();
            services.AddScoped<IOffersPromoLogRepository, OffersPromoLogRepository>();
            services.AddScoped<IReferralCodeLogRepository, ReferralCodeLogRepository>();
            services.AddScoped<IReferralCodeBonusRepository, ReferralCodeBonusRepository>();
            services.AddScoped<IReferralCodeOffersRepository, ReferralCodeOffersRepository>();
            services.AddScoped<IReferralCodeTermsRepository, ReferralCodeTermsRepository>();
            services.AddScoped<ILineTempSuspensionRepository, LineTempSuspensionRepository>();
            services.AddScoped<IClientReferralCodeInfoRepository, ClientReferralCodeInfoRepository>();
            services.AddScoped<IPopUpRepository, PopUpRepository>();
            // IOrderFactory is mapped to the class named OrderCreator. The generic creators below
            // are registered separately under their own closed types.
            services.AddScoped<IOrderFactory, OrderCreator>();
            
            // Each order creator is registered under a closed generic IOrderCreator<TModel,
            // TView>, and that exact pair of types is the key for resolution. For example, a
            // request for IOrderCreator<CreateShopOrderModel, ShopOrderView> yields
            // ShopOrderCreator. The short Entities.API prefix resolves to TorroRex.Entities.API
            // because C# looks up names through the enclosing TorroRex namespace.
            services.AddScoped<IOrderCreator<Entities.API.Models.OTOModels.DTO.CreateERechargeOrderModel, Entities.API.Models.OTOModels.DTO.ERechargeOrderView>, ERechargeOrderCreator>();
            // Several creators share SimOrderView as their output, but each takes a different
            // input model (delivery, Blue Junior, extra SIM, SIM replacement, port-in). Each
            // therefore forms a distinct service type, and none of them replaces another.
            services.AddScoped<IOrderCreator<Entities.API.Models.OTOModels.DTO.CreateDeliveryOrderModel, Entities.API.Models.OTOModels.DTO.SimOrderView>, SimOrderCreator>();
            services.AddScoped<IOrderCreator<Entities.API.Models.OTOModels.DTO.CreateBlueJuniorOrderModel, Entities.API.Models.OTOModels.DTO.SimOrderView>, BlueJuniorOrderCreator>();
            services.AddScoped<IOrderCreator<Entities.API.Models.OTOModels.DTO.CreateExtraSimOrderModel, Entities.API.Models.OTOModels.DTO.SimOrderView>, ExtraSimOrderCreator>();
            services.AddScoped<IOrderCreator<Entities.API.Models.OTOModels.DTO.CreateSimReplacmentModel, Entities.API.Models.OTOModels.DTO.SimOrderView>, SimReplacementOrderCreator>();
            services.AddScoped<IOrderCreator<Entities.API.Models.OTOModels.DTO.CreateShopOrderModel, Entities.API.Models.OTOModels.DTO.ShopOrderView>, ShopOrderCreator>();
            services.AddScoped<IOrderCreator<Entities.API.Models.OTOModels.DTO.CreatePortInOrderModel, Entities.API.Models.OTOModels.DTO.SimOrderView>, PortInOrderCreator>();
            services.AddScoped<IOrderCreator<Entities.API.Models.OTOModels.DTO.CreateInvoiceOrderModel, Entities.API.Models.OTOModels.DTO.InvoiceOrderView>, InvoiceOrderCreator>();
            // This creator and ERechargeOrderCreator both produce ERechargeOrderView but accept
            // different models: RechargeOrderModel here and CreateERechargeOrderModel above. The
            // input model chosen by the caller decides which implementation runs.
            services.AddScoped<IOrderCreator<Entities.API.Models.OTOModels.DTO.RechargeOrderModel, Entities.API.Models.OTOModels.DTO.ERechargeOrderView>, RechargeOrderCreatorAnyAmount>();

            // Acquisiton Promo Code services
            services.AddScoped<IAcquisitionPromoCodeRepository, AcquisitionPromoCodeRepository>();
            services.AddScoped<IAcquisitionPromoCodeLogRepository, AcquisitionPromoCodeLogRepository>();
            // The contract is IAcquisitionPromoCodeService, but the class bound to it is
            // AcquisitionPromoCodeLogService. Code that injects the service gets that class.
            services.AddScoped<IAcquisitionPromoCodeService, AcquisitionPromoCodeLogService>();
            services.AddScoped<IAcquisitionPromoCodeOffersRepository, AcquisitionPromoCodeOffersRepository>();


            // Promo code batches, their plans, the codes themselves and the service over them are
            // registered together, all scoped.
            services.AddScoped<IPromoCodeBatchRepository, PromoCodeBatchRepository>();
            services.AddScoped<IPromoCodeBatchPlanRepository, PromoCodeBatchPlanRepository>();
            services.AddScoped<IPromoCodeRepository, PromoCodeRepository>();
            services.AddScoped<IPromoCodeService, PromoCodeService>();

            // Repositories for promo code pools and the plans linked to each pool.
            services.AddScoped<IPromoCodePoolRepository, PromoCodePoolRepository>();
            services.AddScoped<IPromoCodePoolPlanRepository, PromoCodePoolPlanRepository>();

            // Repository for the Ding international transfers. Its service,
            // IDingInternationalTransferService, is registered in the service block above.
            services.AddScoped<IDingInternatationalTransferRepository, DingInternatationalTransferRepository>();

            // Repository for the Ding providers, scoped like the other repositories.
            services.AddScoped<IDingProvidersRepository, DingProvidersRepository>();

            // Repository for the Blue IDs tickets.
            services.AddScoped<IBlueIDsTicketsRepository, BlueIDsTicketsRepository>();


            // new partners
            services.AddScoped<IPrirenoCustomerLogRepository, PrirenoCustomerLogRepository>();
            // Log repository for Junior Blue, registered next to the Prireno customer log.
            services.AddScoped<IJuniorBlueLogRepository, JuniorBlueLogRepository>();


            // Log repository for deep linking. The deep linking service and URL repository are
            // registered earlier.
            services.AddScoped<IDeepLinkingLogRepository, DeepLinkingLogRepository>();

            // These three benefit validation strategies are registered as concrete classes with no
            // interface. A consumer must ask for the class type itself, for example
            // BenefitVoucherValidationStrategy, to receive one.
            services.AddScoped<BenefitExperienceValidationStrategy>();
            services.AddScoped<BenefitExploreValidationStrategy>();
            services.AddScoped<BenefitVoucherValidationStrategy>();
            // Email strategies are keyed by the closed generic IEmailSendingStrategy<TData>. The
            // data type a caller supplies selects the strategy: asking for
            // IEmailSendingStrategy<ForgotPasswordEmailData> yields ForgotPasswordEmailStrategy. A
            // new email type needs its own data class and a line here.
            services.AddScoped<IEmailSendingStrategy<PortingNumberEmailData>, NumberPortingEmailStrategy>();
            services.AddScoped<IEmailSendingStrategy<ChangePasswordEmailData>, ChangePasswordEmailStrategy>();
            services.AddScoped<IEmailSendingStrategy<ForgotPasswordEmailData>, ForgotPasswordEmailStrategy>();
            services.AddScoped<IEmailSendingStrategy<EmailVerificationData>, EmailVerificationStrategy>();
            services.AddScoped<IEmailSendingStrategy<CheckHealthReportEmailData>, CheckHealthReportEmailStrategy>();
            services.AddScoped<IEmailSendingStrategy<SIMOrderSummaryEmailData>, SIMOrderSummaryEmailStrategy>();
            services.AddScoped<IEmailSendingStrategy<RedeemBenefitEmailData>, RedeemBenefitEmailStrategy>();
            services.AddScoped<IEmailSendingStrategy<FailedLoginAttemptEmailData>, FailedLoginAttemptEmailStrategy>();
            services.AddScoped<IEmailSendingStrategy<EContractPdfEmailData>, EContractPdfEmailStrategy>();
            services.AddScoped<IEmailSendingStrategy<ShopOrderSummaryEmailData>, ShopOrderSummaryEmailStrategy>();
            services.AddScoped<IEmailSendingStrategy<OrderReminderEmailData>, OrderReminderEmailStrategy>();
            services.AddScoped<IEmailSendingStrategy<OrderCancellationEmailData>, OrderCancellationEmailStrategy>();
            services.AddScoped<IEmailSendingStrategy<SimOrderReportEmailData>, SimOrderReportEmailStrategy>();
            services.AddScoped<IEmailSendingStrategy<UnblockNIDEmailData>, UnblockNIDEmailStrategy>();


            // Order SMS strategy and random generator service, both scoped.
            services.AddScoped<IOrderSmsStrategy, OrderSmsStrategy>();
            services.AddScoped<IRandomGeneratorService, RandomGeneratorService>();
            // One RNGCryptoServiceProvider is created for the application's lifetime and shared by
            // every consumer that injects it. Because the container creates it and it is
            // IDisposable, the root provider disposes it when the application shuts down.
            services.AddSingleton<RNGCryptoServiceProvider>();

            // SmsService is a singleton, so a single instance outlives every request. Anything it
            // takes through its constructor is held for the application's lifetime. A scoped
            // dependency taken that way would be captured from the root scope, and the provider
            // rejects this when scope validation is enabled.
            services.AddSingleton<ISmsService, SmsService>();

            services.AddScoped<IAdjustEventRepository, AdjustEventRepository>();
            // The two event-key attributes are registered as concrete scoped types. The container
            // can then create them with their own constructor dependencies rather than the
            // attribute syntax building them.
            services.AddScoped<AdjustEventKeyAttribute>();
            services.AddScoped<PortalEventKeyAttribute>();


            // The contract name IoutgoingLogEntryService is used exactly as declared. It maps to
            // OutgoingLogEntryService, and its repository is registered in the repository block.
            services.AddScoped<IoutgoingLogEntryService, OutgoingLogEntryService>();

            // Social media lookup service; its repository is registered above.
            services.AddScoped<ISocialMediaLookupService, SocialMediaLookupService>();

            // Picked MSISDN logging and the picked-number validator are registered as a pair, both
            // scoped.
            services.AddScoped<IPickedMsisdnLogRepository, PickedMsisdnLogRepository>();
            services.AddScoped<IPickedNumberValidatorService, PickedNumberValidatorService>();

            // Disposable domain repository and service, both scoped.
            services.AddScoped<IDisposableDomainRepository, DisposableDomainRepository>();
            services.AddScoped<IDisposableDomainService, DisposableDomainService>();
            services.AddScoped<IPickedMsisdnLogRepository, PickedMsisdnLogRepository>();
            services.AddScoped<IPickedNumberValidatorService, PickedNumberValidatorService>();

            // Binds IpRateLimitOptions from the "IpRateLimiting" configuration section. GetSection
            // never returns null, so if the section is missing the options keep their default
            // values instead of failing at startup.
            services.Configure<IpRateLimitOptions>(config.GetSection("IpRateLimiting"));

            // The IP policy store and the request counter store keep their data in process memory.
            // Limits are counted per running instance and start again from zero after a restart.
            services.AddSingleton<IIpPolicyStore, MemoryCacheIpPolicyStore>();
            services.AddSingleton<IRateLimitCounterStore, MemoryCacheRateLimitCounterStore>();
            // The async key lock strategy serializes updates to each rate-limit counter key within
            // this process, so concurrent requests from one client do not lose counts.
            services.AddSingleton<IProcessingStrategy, AsyncKeyLockProcessingStrategy>();
            // RateLimitConfiguration supplies the resolvers that the rate limiter uses to pick the
            // client IP and client id from each request.
            services.AddSingleton<IRateLimitConfiguration, RateLimitConfiguration>();

            // Adds the library's in-memory rate limiting registrations on top of the entries
            // above. All of them are singletons, so every request shares one set of counters.
            services.AddInMemoryRateLimiting();

            // Video API service, scoped like the other application services.
            services.AddScoped<IVideoAPIService, VideoAPIService>();

            //New Abseer Implementation
            services.AddScoped<IAbsherService, AbsherService>();
            services.AddScoped<IAbsherTokenProcessRepository, AbsherTokenProcessRepository>();

            //Retention segment Offer services
            services.AddScoped<ISegmentRetentionOfferRepository, SegmentRetentionOfferRepository>();
            // The contract is IRetentionOfferSubscriptionRepository, but the class bound to it is
            // RetentionOfferSubscriptionLogRepository. Code that injects the contract gets that
            // class.
            services.AddScoped<IRetentionOfferSubscriptionRepository, RetentionOfferSubscriptionLogRepository>();



            // Returns the same collection it received, so further registration calls can be
            // chained after this one.
            return services;

        }
    }
}

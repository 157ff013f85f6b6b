using Hangfire;
using Hangfire.InMemory;
using Microsoft.Extensions.Configuration;
using System.Security.Cryptography;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.API.Attributes;
using TorroRex.Common.Configuration;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.Constants;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Repositories.Repositories.Plans;
using TorroRex.Services.Base;
using TorroRex.Services.Exporting;
using TorroRex.Services.Exporting.Contracts;
using TorroRex.Services.Services;
using TorroRex.Services.Services.Benefits;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Strategies.Email;
using TorroRex.Services.Services.Semati;
using TorroRex.Services.Strategies.Email;

namespace TorroRex.API
{
    public static class Composition
    {
        // Everything the program needs behind the SMPP licence; the start and the tests call this one method.
        public static IServiceCollection AddBackEnd(this IServiceCollection services, IConfigurationRoot config)
        {
            var settings = config.Get<ConfigurationSettings>();
            ConfigurationSettings.Current = settings;
            services.AddSingleton(settings);
            services.Configure<ConfigurationSettings>(config);
            services.AddLogging();
            services.AddMemoryCache();
            services.AddHttpContextAccessor();
            services.AddNamedHttpClients(config);
            services.AddHangfire(hangfire => hangfire.UseInMemoryStorage());
            services.AddHangfireServer();

            // Registered as ServiceExtensions.ConfigureServices does, until that method is in the build.
            services.AddSingleton<IDbConnectionFactory, DbConnectionFactory>();
            services.AddTransient<IDataStore, DataStore>();
            services.AddScoped<IMeasureUnitRepository, MeasureUnitRepository>();
            services.AddScoped<IMeasureUnitService, MeasureUnitService>();
            services.AddScoped<AdjustEventKeyAttribute>();
            services.AddScoped<PortalEventKeyAttribute>();

            // Area PT
            services.AddScoped<IMailChimpService, MailChimpService>();
            services.AddScoped<IMobileVerificationRepository, MobileVerificationRepository>();
            services.AddScoped<TorroRex.Services.Services.Contracts.Semati.ILoginService, TorroRex.Services.Services.Semati.LoginService>();
            services.AddScoped<TorroRex.Services.Services.Contracts.Semati.IMobileVerificationService, TorroRex.Services.Services.Semati.MobileVerificationService>();
            services.AddScoped<IITGService, ITGService>();
            services.AddScoped<IClientRepository, ClientRepository>();
            services.AddScoped<IRandomGeneratorService, RandomGeneratorService>();
            services.AddScoped<TorroRex.Services.Services.Contracts.Semati.IEligibilityService, TorroRex.Services.Services.Semati.EligibilityService>();
            services.AddScoped<IT2Service, T2Service>();
            services.AddScoped<IAlhilaService, PrirenoService>();
            services.AddScoped<IPrirenoCustomerLogRepository, PrirenoCustomerLogRepository>();
            services.AddScoped<IInternatationalTransferRepository, InternatationalTransferRepository>();
            // InternationalTransferService (DT One) waits for the Huawei account service.
            // Area A
            services.AddScoped<ISessionTokenService, SessionTokenService>();
            services.AddScoped<IRngService, RngService>();
            services.AddScoped<IPasswordService, PasswordService>();
            services.AddScoped<IStoreService, StoreService>();
            services.AddScoped<IStoreTypeService, StoreTypeService>();
            services.AddScoped<IEmailService, EmailService>();
            services.AddScoped<IAppVersionService, AppVersionService>();
            services.AddScoped<ISecurityPINService, SecurityPINService>();
            services.AddScoped<IEncryptionService, EncryptionService>();
            services.AddScoped<IContactUsService, ContactUsService>();
            services.AddScoped<ISessionTokenRepository, SessionTokenRepository>();
            services.AddScoped<IStoreRepository, StoreRepository>();
            services.AddScoped<IClientMsisdnRepository, ClientMsisdnRepository>();
            services.AddScoped<IStoreTypeRepository, StoreTypeRepository>();
            services.AddScoped<IAppVersionRepository, AppVersionRepository>();
            services.AddScoped<ISmsPhoneNumberRepository, SmsPhoneNumberRepository>();
            services.AddScoped<IErrorLogEntryRepository, ErrorLogEntryRepository>();
            services.AddScoped<ISmsMessageRepository, SmsMessageRepository>();
            services.AddScoped<ISecurityPINRepository, SecurityPINRepository>();
            services.AddSingleton<RNGCryptoServiceProvider>();
            services.AddSingleton<ISmsService, SmsService>();
            services.AddScoped<IDisposableDomainRepository, DisposableDomainRepository>();
            services.AddScoped<IDisposableDomainService, DisposableDomainService>();
            services.AddScoped<IUserService, UserService>();
            services.AddScoped<IUserRepository, UserRepository>();
            services.AddScoped<IUserClaimRepository, UserClaimRepository>();
            services.AddScoped<IEarlyAccessCodeRepository, EarlyAccessCodeRepository>();
            services.AddScoped<IEarlyAccessCodeService, EarlyAccessCodeService>();
            services.AddScoped<IOTPCodeService, OTPCodeService>();
            services.AddScoped<IOTPCodeRepository, OTPCodeRepository>();
            services.AddScoped<IEmailVerficationService, EMailVerificationService>();
            services.AddScoped<IEmailSendingStrategy<ChangePasswordEmailData>, ChangePasswordEmailStrategy>();
            services.AddScoped<IEmailSendingStrategy<ForgotPasswordEmailData>, ForgotPasswordEmailStrategy>();
            services.AddScoped<IEmailSendingStrategy<EmailVerificationData>, EmailVerificationStrategy>();
            services.AddScoped<IEmailSendingStrategy<FailedLoginAttemptEmailData>, FailedLoginAttemptEmailStrategy>();
            // Area C
            services.AddScoped<IFAQRepository, FAQRepository>();
            services.AddScoped<IFAQTagRepository, FAQTagRepository>();
            services.AddScoped<IGlobalSettingsRepository, GlobalSettingsRepository>();
            services.AddScoped<IRoamingTariffRepository, RoamingTariffRepository>();
            services.AddScoped<IOperatorRepository, OperatorRepository>();
            services.AddScoped<IThirdPartyErrorRepository, ThirdPartyErrorRepository>();
            services.AddScoped<IWebsiteMetadataRepository, WebsiteMetadataRepository>();
            services.AddScoped<IBlacklistedNationalIDRepository, BlacklistedNationalIDRepository>();
            services.AddScoped<ICountryRepository, CountryRepository>();
            services.AddScoped<ICountryCodeRepository, CountryCodeRepository>();
            services.AddScoped<IESimInstallationInstructionRepository, ESimInstallationInstructionRepository>();
            services.AddScoped<IOutgoingLogEntryRepository, OutgoingLogEntryRepository>();
            services.AddScoped<ISocialMediaLookupRepository, SocialMediaLookupRepository>();
            services.AddScoped<ILineTerminationReasonRepository, LineTerminationReasonRepository>();
            services.AddScoped<IRoamingDetailsRepository, RoamingDetailsRepository>();
            services.AddScoped<IPopUpRepository, PopUpRepository>();
            services.AddScoped<IExcelExportService, ExcelExportService>();
            services.AddScoped<IFAQService, FAQService>();
            services.AddScoped<IFAQTagService, FAQTagService>();
            services.AddScoped<IGlobalSettingsService, GlobalSettingsService>();
            services.AddScoped<IThirdPartyErrorService, ThirdPartyErrorService>();
            services.AddScoped<IOperatorService, OperatorService>();
            services.AddScoped<IWebsiteMetadataService, WebsiteMetadataService>();
            services.AddScoped<IBlacklistedNationalIDService, BlacklistedNationalIDService>();
            services.AddScoped<ICountryService, CountryService>();
            services.AddScoped<ICountryCodeService, CountryCodeService>();
            services.AddScoped<IESimInstallationInstructionService, ESimInstallationInstructionService>();
            services.AddScoped<IBillFilesSettingsService, BillFilesSettingsService>();
            services.AddScoped<IArchivingLogsService, ArchivingLogsService>();
            services.AddScoped<ILineTerminationReasonService, LineTerminationReasonService>();
            services.AddScoped<IRoamingDetailsService, RoamingDetailsService>();
            services.AddScoped<IRoamingTariffService, RoamingTariffService>();
            services.AddScoped<IoutgoingLogEntryService, OutgoingLogEntryService>();
            services.AddScoped<ISocialMediaLookupService, SocialMediaLookupService>();
            services.AddScoped<IDingInternatationalTransferRepository, DingInternatationalTransferRepository>();
            services.AddScoped<IDingInternationalTransferService, DingInternationalTransferService>();
            services.AddScoped<IAdjustEventRepository, AdjustEventRepository>();
            services.AddScoped<IAdjustService, AdjustService>();
            services.AddScoped<TorroRex.Services.Services.Contracts.Semati.IIndividualService, TorroRex.Services.Services.Semati.IndividualService>();
            // Area H1
            services.AddScoped<IPlanTagRepository, PlanTagRepository>();
            services.AddScoped<ICustomerHuaweiService, CustomerHuaweiService>();
            services.AddScoped<ISubscriberHuaweiService, SubscriberHuaweiService>();
            services.AddScoped<IHuaweiOrderService, HuaweiOrderService>();
            services.AddScoped<IOfferingHuaweiService, OfferingHuaweiService>();
            services.AddScoped<IPrimaryPlanRepository, PrimaryPlanRepository>();
            services.AddScoped<IPickedMsisdnLogRepository, PickedMsisdnLogRepository>();
            services.AddScoped<ISecondaryPlanRepository, SecondaryPlanRepository>();
            services.AddScoped<IPostpondedCreditLimitRepository, PostpondedCreditLimitRepository>();
            services.AddScoped<IOtoOrderRepository, OtoOrderRepository>();
            services.AddScoped<IJuniorBlueLogRepository, JuniorBlueLogRepository>();
            services.AddScoped<ITransferDenominationRepository, TransferDenominationRepository>();
            services.AddScoped<IBalanceTransferRepository, BalanceTransferRepository>();
            services.AddScoped<ISharedBenefitsHistoryRepository, SharedBenefitsHistoryRepository>();
            services.AddScoped<IServiceTypeRepository, ServiceTypeRepository>();
            services.AddScoped<ICommitmentRepository, CommitmentRepository>();
            services.AddScoped<IMappingRepository, MappingRepository>();
            services.AddScoped<IReferralCodeOffersRepository, ReferralCodeOffersRepository>();
            services.AddScoped<IClientReferralCodeInfoRepository, ClientReferralCodeInfoRepository>();
            // Area P
            services.AddScoped<IAccountHuaweiService, AccountHuaweiService>();
            services.AddScoped<IFreeUnitRepository, FreeUnitRepository>();
            services.AddScoped<IFreeUnitService, FreeUnitService>();
            services.AddScoped<IPlanCategoryRepository, PlanCategoryRepository>();
            services.AddScoped<IPlanCategoryTagRepository, PlanCategoryTagRepository>();
            services.AddScoped<IPlanTagService, PlanTagService>();
            services.AddScoped<ICurrentClientPlanRepository, CurrentClientPlanRepository>();
            services.AddScoped<IClientPlanService, ClientPlanService>();
            services.AddScoped<IPrimaryPlanService, PrimaryPlanService>();
            services.AddScoped<IPromotionRepository, PromotionRepository>();
            services.AddScoped<IPromoOffersService, PromoOffersService>();
            services.AddScoped<IPlanCategoryService, PlanCategoryService>();
            services.AddScoped<IHeroPackageRepository, HeroPackageRepository>();
            services.AddScoped<IHeroPackageService, HeroPackageService>();
            services.AddScoped<IAssignedSecondaryPlanTagRepository, AssignedSecondaryPlanTagRepository>();
            services.AddScoped<ISegmentRetentionOfferRepository, SegmentRetentionOfferRepository>();
            services.AddScoped<IRetentionOfferSubscriptionRepository, RetentionOfferSubscriptionLogRepository>();
            services.AddScoped<IOfferRepository, OfferRepository>();
            services.AddScoped<IChangePaymentTypeRepository, ChangePaymentTypeRepository>();
            services.AddScoped<ICancelPlanSubscribtionRepository, CancelPlanSubscribtionRepository>();
            services.AddScoped<IChangePlanEligibilityRepository, ChangePlanEligibilityRepository>();
            // SecondaryPlanService (CL's ClientService), CommitmentService (O2's PromissoryNoteService) and OfferService
            // (eSIM information, Etisal trouble tickets, line termination, billing, Alhila) wait for what their constructors take.
            services.AddScoped<IAttachmentRepository, AttachmentRepository>();
            services.AddScoped<ITagRepository, TagRepository>();
            services.AddScoped<IEntertainmentRepository, EntertainmentRepository>();
            services.AddScoped<ICareerVacancyRepository, CareerVacancyRepository>();
            services.AddScoped<INationalityRepository, NationalityRepository>();
            services.AddScoped<IProductRepository, ProductRepository>();
            services.AddScoped<IDeepLinkingUrlRepository, DeepLinkingUrlRepository>();
            services.AddScoped<IDeepLinkingLogRepository, DeepLinkingLogRepository>();
            services.AddScoped<IAttachmentService, AttachmentService>();
            services.AddScoped<ITagService, TagService>();
            services.AddScoped<IEntertainmentService, EntertainmentService>();
            services.AddScoped<IVideoAPIService, VideoAPIService>();
            services.AddScoped<ICareerVacancyService, CareerVacancyService>();
            services.AddScoped<IEmailSendingStrategy<UnblockNIDEmailData>, UnblockNIDEmailStrategy>();
            services.AddScoped<IPopUpService, PopUpService>();
            services.AddScoped<IMappingService, MappingService>();
            services.AddScoped<INationalityService, NationalityService>();
            services.AddScoped<IDeepLinkingService, DeepLinkingService>();
            // Area PR
            services.AddScoped<IOffersPromoLogRepository, OffersPromoLogRepository>();
            services.AddScoped<IReferralCodeLogRepository, ReferralCodeLogRepository>();
            services.AddScoped<IReferralCodeBonusRepository, ReferralCodeBonusRepository>();
            services.AddScoped<IReferralCodeTermsRepository, ReferralCodeTermsRepository>();
            services.AddScoped<IAcquisitionPromoCodeRepository, AcquisitionPromoCodeRepository>();
            services.AddScoped<IAcquisitionPromoCodeLogRepository, AcquisitionPromoCodeLogRepository>();
            services.AddScoped<IAcquisitionPromoCodeOffersRepository, AcquisitionPromoCodeOffersRepository>();
            services.AddScoped<IPromoCodeBatchRepository, PromoCodeBatchRepository>();
            services.AddScoped<IPromoCodeBatchPlanRepository, PromoCodeBatchPlanRepository>();
            services.AddScoped<IPromoCodeRepository, PromoCodeRepository>();
            services.AddScoped<IPromoCodePoolRepository, PromoCodePoolRepository>();
            services.AddScoped<IPromoCodePoolPlanRepository, PromoCodePoolPlanRepository>();
            services.AddScoped<IReferralCodeTermsService, ReferralCodeTermsService>();
            services.AddScoped<IClientReferralCodeInfoService, ClientReferralCodeInfoService>();
            // PromoCodeService, AcquisitionPromoCodeLogService and ReferralCodeLogService wait for UtilityHuaweiService (it needs ClientService),
            // PromoCodeService also for PrimaryPlanService and SecondaryPlanService, ReferralCodeLogService also for CommitmentService.
            // Area B
            services.AddScoped<IBenefitRepository, BenefitRepository>();
            services.AddScoped<INotificationRepository, NotificationRepository>();
            services.AddScoped<INotificationService, NotificationService>();
            services.AddScoped<IBenefitValidationPickupStrategy, BenefitValidationPickupStrategy>();
            services.AddScoped<IBenefitAttachmentService, BenefitAttachmentService>();
            services.AddScoped<BenefitExperienceValidationStrategy>();
            services.AddScoped<BenefitExploreValidationStrategy>();
            services.AddScoped<BenefitVoucherValidationStrategy>();
            services.AddScoped<IEmailSendingStrategy<RedeemBenefitEmailData>, RedeemBenefitEmailStrategy>();
            services.AddScoped<IRedeemedBenefitRepository, RedeemedBenefitRepository>();
            services.AddScoped<IBenefitGameRepository, BenefitGameRepository>();
            services.AddScoped<IBenefitGamePaymentRepository, BenefitGamePaymentRepository>();
            services.AddScoped<ISharedBenefitsRepository, SharedBenefitsRepository>();
            services.AddScoped<ISharedBenefitsConfigurationRepository, SharedBenefitsConfigurationRepository>();
            services.AddScoped<IBlueIDsTicketsRepository, BlueIDsTicketsRepository>();
            // RedeemedBenefitService, BenefitGameService and SharedBenefitsService wait for the client, Huawei account,
            // accounts-receivable, client-plan and sign-in services their constructors take.
            // Area O1
            services.AddScoped<IDeliveryOrderDetailsRepository, DeliveryOrderDetailsRepository>();
            services.AddScoped<IThirdPartyAccessTokenRepository, ThirdPartyAccessTokenRepository>();
            services.AddScoped<IPurchaseRepository, PurchaseRepository>();
            services.AddScoped<IOtoOrderService, OtoOrderService>();
            services.AddScoped<IReportService, TorroRex.Services.Services.Reports.ReportService>();
            services.AddScoped<IOrderFactory, OrderCreator>();
            services.AddScoped<IEmailSendingStrategy<PortingNumberEmailData>, NumberPortingEmailStrategy>();
            services.AddScoped<IEmailSendingStrategy<SIMOrderSummaryEmailData>, SIMOrderSummaryEmailStrategy>();
            services.AddScoped<IEmailSendingStrategy<ShopOrderSummaryEmailData>, ShopOrderSummaryEmailStrategy>();
            services.AddScoped<IEmailSendingStrategy<OrderReminderEmailData>, OrderReminderEmailStrategy>();
            services.AddScoped<IEmailSendingStrategy<OrderCancellationEmailData>, OrderCancellationEmailStrategy>();
            services.AddScoped<IEmailSendingStrategy<SimOrderReportEmailData>, SimOrderReportEmailStrategy>();
            services.AddScoped<TorroRex.Services.Strategies.Base.Contracts.IOrderSmsStrategy, TorroRex.Services.Strategies.Sms.OrderSmsStrategy>();
            VideoAPIPaths.BaseUrl = settings.VimeoConfig.BaseUrl;
            // Area CL
            services.AddScoped<IClientAddressService, ClientAddressService>();
            services.AddScoped<IClientInterestService, ClientInterestService>();
            services.AddScoped<ISecondaryLineService, SecondaryLineService>();
            services.AddScoped<ISimCardService, SimCardService>();
            services.AddScoped<IClientDeviceDetailsService, ClientDeviceDetailsService>();
            services.AddScoped<IClientAddressRepository, ClientAddressRepository>();
            services.AddScoped<IInterestRepository, InterestRepository>();
            services.AddScoped<IClientInterestRepository, ClientInterestRepository>();
            services.AddScoped<ISecondaryLineRepository, SecondaryLineRepository>();
            services.AddScoped<ISimCardRepository, SimCardRepository>();
            services.AddScoped<IClientDeviceDetailsRepository, ClientDeviceDetailsRepository>();
            services.AddScoped<IPickedNumberValidatorService, PickedNumberValidatorService>();
            services.AddScoped<IExtraSimOtoOrderRepository, ExtraSimOtoOrderRepository>();
            // Area PAY
            services.AddScoped<IRechargeDenominationService, RechargeDenominationService>();
            services.AddScoped<ITransferDenominationService, TransferDenominationService>();
            services.AddScoped<IRefundRequestService, RefundRequestService>();
            services.AddScoped<IRechargeDenominationRepository, RechargeDenominationRepository>();
            services.AddScoped<IRefundRequestRepository, RefundRequestRepository>();
            services.AddScoped<IPaymentRepository, PaymentRepository>();
            services.AddScoped<IRecurringPaymentRepository, RecurringPaymentRepository>();
            // Area H2
            services.AddScoped<IOfferingHuaweiService, OfferingHuaweiService>();
            services.AddScoped<IBlueHuaweiService, BlueHuaweiService>();
            services.AddScoped<IPickEsimService, PickEsimService>();
            services.AddScoped<IChangeCustomerProfileService, ChangeCustomerProfileService>();
            services.AddScoped<ISimReplacementService, SimReplacementService>();
            services.AddScoped<IValueAddedService, ValueAddedService>();
            services.AddScoped<ICallScreenService, CallScreenService>();
            services.AddScoped<IValueAddedServicesRepository, ValueAddedServicesRepository>();
            services.AddScoped<ICallScreenRepository, CallScreenRepository>();
            services.AddScoped<ICallScreenDetailsRepository, CallScreenDetailsRepository>();
            services.AddScoped<ILineTerminationRepository, LineTerminationRepository>();
            services.AddScoped<ILineTempSuspensionRepository, LineTempSuspensionRepository>();
            services.AddScoped<ICarouselEntityRepository, CarouselEntityRepository>();
            // Joined once the areas their constructors need had come in.
            services.AddScoped<IInterestService, InterestService>();
            services.AddScoped<IRedeemedBenefitService, RedeemedBenefitService>();
            services.AddScoped<IInventoryHuaweiService, InventoryHuaweiService>();
            services.AddScoped<IRechargeHuaweiService, RechargeHuaweiService>();
            services.AddScoped<ICarouselEntityService, CarouselEntityService>();
            services.AddScoped<IAccountsReceivablesHuaweiService, AccountsReceivablesHuaweiService>();
            services.AddScoped<IInternationalTransferService, InternationalTransferService>();
            services.AddScoped<IAuthService, AuthService>();
            services.AddScoped<IClientService, TorroRex.Services.Services.ClientService>();
            services.AddScoped<ISecondaryPlanService, SecondaryPlanService>();
            services.AddScoped<IUtilityHuaweiService, UtilityHuaweiService>();
            services.AddScoped<IBillingHuaweiService, BillingHuaweiService>();
            services.AddScoped<IPaymentService, PayfortPaymentService>();
            services.AddScoped<INumberPortabilityService, NumberPortabilityService>();
            services.AddScoped<IOnboardingService, OnboardingService>();
            services.AddScoped<IOfferService, OfferService>();
            services.AddScoped<IBenefitGameService, BenefitGameService>();
            services.AddScoped<ICommitmentService, CommitmentService>();
            services.AddScoped<IHyperPayService, HyperPayService>();
            services.AddScoped<IReferralCodeLogService, ReferralCodeLogService>();
            services.AddScoped<ILineTempSuspensionService, LineTempSuspensionService>();
            services.AddScoped<ILineTerminationService, LineTerminationService>();
            services.AddScoped<ITroubleTicketsHuaweiService, TroubleTicketsHuaweiService>();
            services.AddScoped<IEtisalTroubleTicketsHuaweiService, EtisalTroubleTicketsHuaweiService>();
            services.AddScoped<ISharedBenefitsService, SharedBenefitsService>();
            services.AddScoped<IWBKService, WBKService>();
            services.AddScoped<IActivationTokenProcessRepository, ActivationTokenProcessRepository>();
            services.AddScoped<IAcquisitionPromoCodeService, AcquisitionPromoCodeLogService>();
            services.AddScoped<IPromoCodeService, PromoCodeService>();
            services.AddScoped<IAbsherService, AbsherService>();
            services.AddScoped<IAbsherTokenProcessRepository, AbsherTokenProcessRepository>();
            services.AddScoped<IDeliveryOTOService, DeliveryOTOService>();
            services.AddScoped<IProductService, ProductService>();
            services.AddScoped<IOrderCreator<CreateShopOrderModel, ShopOrderView>, TorroRex.Services.Services.Orders.ShopOrderCreator>();
            services.AddScoped<IOrderCreator<CreateERechargeOrderModel, ERechargeOrderView>, TorroRex.Services.Services.Orders.ERechargeOrderCreator>();
            services.AddScoped<IOrderCreator<CreateDeliveryOrderModel, SimOrderView>, TorroRex.Services.Services.Orders.SimOrderCreator>();
            services.AddScoped<IOrderCreator<CreateBlueJuniorOrderModel, SimOrderView>, TorroRex.Services.Services.Orders.BlueJuniorOrderCreator>();
            services.AddScoped<IOrderCreator<CreateExtraSimOrderModel, SimOrderView>, TorroRex.Services.Services.Orders.ExtraSimOrderCreator>();
            services.AddScoped<IOrderCreator<CreateSimReplacmentModel, SimOrderView>, TorroRex.Services.Services.Orders.SimReplacementOrderCreator>();
            // Area O2
            services.AddScoped<IEContractService, EContractService>();
            services.AddScoped<IPdfService, PdfService>();
            services.AddScoped<IEsimInformationService, EsimInformationService>();
            services.AddScoped<IPromissoryNoteService, PromissoryNoteService>();
            services.AddScoped<IEInvoiceService, EInvoiceService>();
            services.AddScoped<ITransactionHistoryViewRepository, TransactionHistoryViewRepository>();
            services.AddScoped<IItemPurchasedRepository, ItemPurchasedRepository>();
            services.AddScoped<ITransactionHistoryRepository, TransactionHistoryRepository>();
            services.AddScoped<INumberPortabilityRepository, NumberPortabilityRepository>();
            services.AddScoped<IEContractRepository, EContractRepository>();
            services.AddScoped<IPromissoryNoteRepository, PromissoryNoteRepository>();
            services.AddScoped<IPDFAttachmentService, PDFAttachmentService>();
            services.AddScoped<IEmailSendingStrategy<EContractPdfEmailData>, EContractPdfEmailStrategy>();
            services.AddScoped<IPlanReplacementRepository, PlanReplacementRepository>();
            return services;
        }
    }
}

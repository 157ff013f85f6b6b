using Hangfire;
using Hangfire.InMemory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.API.Attributes;
using TorroRex.Common.Configuration;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Repositories.Repositories.Plans;
using TorroRex.Services.Base;
using TorroRex.Services.Services;
using TorroRex.Services.Services.Contracts;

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

            // Area H1
            services.AddScoped<IRandomGeneratorService, RandomGeneratorService>();
            services.AddScoped<IoutgoingLogEntryService, OutgoingLogEntryService>();
            services.AddScoped<IOutgoingLogEntryRepository, OutgoingLogEntryRepository>();
            services.AddScoped<IEncryptionService, EncryptionService>();
            services.AddScoped<IPlanTagRepository, PlanTagRepository>();
            services.AddScoped<ICustomerHuaweiService, CustomerHuaweiService>();
            services.AddScoped<ISubscriberHuaweiService, SubscriberHuaweiService>();
            services.AddScoped<IHuaweiOrderService, HuaweiOrderService>();
            services.AddScoped<IClientRepository, ClientRepository>();
            services.AddScoped<IClientMsisdnRepository, ClientMsisdnRepository>();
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
            return services;
        }
    }
}

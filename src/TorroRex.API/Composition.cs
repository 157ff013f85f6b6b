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
using TorroRex.Services.Base;
using TorroRex.Services.Exporting;
using TorroRex.Services.Exporting.Contracts;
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
            return services;
        }
    }
}

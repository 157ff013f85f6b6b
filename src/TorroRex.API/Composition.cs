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
using TorroRex.Services.Services;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Services.Semati;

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

            // Area PT
            services.AddScoped<IMailChimpService, MailChimpService>();
            services.AddScoped<IMobileVerificationRepository, MobileVerificationRepository>();
            services.AddScoped<TorroRex.Services.Services.Contracts.Semati.ILoginService, TorroRex.Services.Services.Semati.LoginService>();
            services.AddScoped<TorroRex.Services.Services.Contracts.Semati.IMobileVerificationService, TorroRex.Services.Services.Semati.MobileVerificationService>();
            services.AddScoped<IITGService, ITGService>();
            services.AddScoped<IClientRepository, ClientRepository>();
            services.AddScoped<IRandomGeneratorService, RandomGeneratorService>();
            services.AddScoped<IDingInternatationalTransferRepository, DingInternatationalTransferRepository>();
            services.AddScoped<IDingInternationalTransferService, DingInternationalTransferService>();
            services.AddScoped<IAdjustEventRepository, AdjustEventRepository>();
            services.AddScoped<IAdjustService, AdjustService>();
            services.AddScoped<TorroRex.Services.Services.Contracts.Semati.IIndividualService, TorroRex.Services.Services.Semati.IndividualService>();
            return services;
        }
    }
}

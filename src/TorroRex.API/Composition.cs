using Hangfire;
using Hangfire.InMemory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using MySqlConnector;
using TorroRex.Common.Configuration;
using TorroRex.Entities.Constants;
using TorroRex.Services.Base;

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

            // The first commit's registration of every service, strategy and repository.
            services.ConfigureServices(config);
            VideoAPIPaths.BaseUrl = settings.VimeoConfig.BaseUrl;

            // The checks the health service runs, reports and re-schedules.
            services.AddHealthChecks().AddAsyncCheck("Database", async () =>
            {
                using var connection = new MySqlConnection(settings.ConnectionStrings.DefaultConnection);
                await connection.OpenAsync();
                return HealthCheckResult.Healthy(connection.Database);
            });
            return services;
        }
    }
}

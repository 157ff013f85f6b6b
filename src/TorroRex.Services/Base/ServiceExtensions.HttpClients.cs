/*
 * Registers named HttpClient configurations with the dependency-injection container, so that other
 * code can get a preconfigured client from IHttpClientFactory by name. Each registration pairs two
 * things: a configure delegate, which reads the registered ConfigurationSettings and sets the base
 * address, timeout and default headers, and, for most clients, a primary handler. That handler's
 * certificate callback accepts a server certificate only when validation reported no SSL policy
 * errors. Nothing is resolved or contacted here: the delegates run later, when the factory creates
 * a client or builds a handler, so ConfigurationSettings must be registered before the first
 * client is requested.
 */
using System;
using System.Net.Http;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Net.Http.Headers;
using TorroRex.Common.Configuration;

namespace TorroRex.Services.Base
{
    public static partial class ServiceExtensions
    {
        /// <summary>
        /// Adds one registration per client name and returns the same collection. The string names
        /// are the keys callers pass to IHttpClientFactory.CreateClient. A name requested by a
        /// caller but not matched here yields a client with none of these settings rather than an
        /// error.
        /// </summary>
        public static IServiceCollection AddNamedHttpClients(this IServiceCollection services, IConfigurationRoot config)
        {
            // The configure delegate runs each time the factory creates a client with this name,
            // not once at startup. Settings are therefore read per client, and a bad value
            // surfaces at the CreateClient call.
            services.AddHttpClient("Huawei", (provider, cfg) =>
            {
                // GetRequiredService throws InvalidOperationException if ConfigurationSettings was
                // never registered, and that also happens only when a client is created.
                var settings = provider.GetRequiredService<ConfigurationSettings>();

                cfg.BaseAddress = new Uri(settings.Huawei.URL);
                // A request running past 60 seconds is cancelled and reaches the caller as a
                // TaskCanceledException.
                cfg.Timeout = TimeSpan.FromSeconds(60);
            })
            .ConfigurePrimaryHttpMessageHandler(() =>
            {
                // The factory calls this delegate when it builds a handler for this name; handlers
                // are pooled and replaced when their lifetime expires, so one handler serves many
                // client instances. The callback returns true only when sslPolicyErrors is None,
                // so name mismatches, untrusted chains and absent certificates are all refused.
                return new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; }
                };
            });

            // Reads the same settings section as the previous client but through a separate URL
            // key, so the two can point at different hosts while sharing timeout and handler
            // setup.
            services.AddHttpClient("BillHistoryFile", (provider, cfg) =>
            {
                var settings = provider.GetRequiredService<ConfigurationSettings>();

                cfg.BaseAddress = new Uri(settings.Huawei.BillHistoryFileURL);
                cfg.Timeout = TimeSpan.FromSeconds(60);
            })
            .ConfigurePrimaryHttpMessageHandler(() =>
            {
                return new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; }
                };
            });

            // Adds a JSON Accept header to the previous pattern. This settings section also feeds
            // the two activation clients further down, each through its own URL key.
            services.AddHttpClient("Semati", (provider, cfg) =>
            {
                var settings = provider.GetRequiredService<ConfigurationSettings>();

                cfg.BaseAddress = new Uri(settings.Semati.BaseUrl);
                // Clearing before the raw Add ensures the client sends exactly one Accept value,
                // application/json.
                cfg.DefaultRequestHeaders.Accept.Clear();
                // Add validates the header value and throws FormatException if it cannot be
                // parsed, so an edit to this literal fails at client creation.
                cfg.DefaultRequestHeaders.Add(HeaderNames.Accept, "application/json");
                cfg.Timeout = TimeSpan.FromSeconds(60);
            })
            .ConfigurePrimaryHttpMessageHandler(() =>
            {
                return new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; }
                };
            });

            // This block and the ones down to the activation clients repeat the same JSON recipe
            // and differ only in name and settings section. A change meant for all of them must be
            // made in each block.
            services.AddHttpClient("T2", (provider, cfg) =>
            {
                var settings = provider.GetRequiredService<ConfigurationSettings>();

                cfg.BaseAddress = new Uri(settings.T2Config.BaseUrl);
                cfg.DefaultRequestHeaders.Accept.Clear();
                cfg.DefaultRequestHeaders.Add(HeaderNames.Accept, "application/json");
                cfg.Timeout = TimeSpan.FromSeconds(60);
            })
            .ConfigurePrimaryHttpMessageHandler(() =>
            {
                return new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; }
                };
            });

            // The unsuffixed name and the Production-suffixed name below are separate
            // registrations with separate settings sections. A caller selects between them only by
            // the name it passes to CreateClient.
            services.AddHttpClient("DTone", (provider, cfg) =>
            {
                var settings = provider.GetRequiredService<ConfigurationSettings>();

                cfg.BaseAddress = new Uri(settings.DTone.BaseUrl);
                cfg.DefaultRequestHeaders.Accept.Clear();
                cfg.DefaultRequestHeaders.Add(HeaderNames.Accept, "application/json");
                cfg.Timeout = TimeSpan.FromSeconds(60);
            })
            .ConfigurePrimaryHttpMessageHandler(() =>
            {
                return new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; }
                };
            });

            services.AddHttpClient("DToneProduction", (provider, cfg) =>
            {
                var settings = provider.GetRequiredService<ConfigurationSettings>();

                cfg.BaseAddress = new Uri(settings.DToneProduction.BaseUrl);
                cfg.DefaultRequestHeaders.Accept.Clear();
                cfg.DefaultRequestHeaders.Add(HeaderNames.Accept, "application/json");
                cfg.Timeout = TimeSpan.FromSeconds(60);
            })
            .ConfigurePrimaryHttpMessageHandler(() =>
            {
                return new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; }
                };
            });

            // Same pairing as the previous two clients: one name per settings section, identical
            // headers and timeout.
            services.AddHttpClient("Ding", (provider, cfg) =>
            {
                var settings = provider.GetRequiredService<ConfigurationSettings>();

                cfg.BaseAddress = new Uri(settings.Ding.BaseUrl);
                cfg.DefaultRequestHeaders.Accept.Clear();
                cfg.DefaultRequestHeaders.Add(HeaderNames.Accept, "application/json");
                cfg.Timeout = TimeSpan.FromSeconds(60);
            })
            .ConfigurePrimaryHttpMessageHandler(() =>
            {
                return new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; }
                };
            });

            services.AddHttpClient("DingProduction", (provider, cfg) =>
            {
                var settings = provider.GetRequiredService<ConfigurationSettings>();

                cfg.BaseAddress = new Uri(settings.DingProduction.BaseUrl);
                cfg.DefaultRequestHeaders.Accept.Clear();
                cfg.DefaultRequestHeaders.Add(HeaderNames.Accept, "application/json");
                cfg.Timeout = TimeSpan.FromSeconds(60);
            })
            .ConfigurePrimaryHttpMessageHandler(() =>
            {
                return new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; }
                };
            });

            // Follows the shared JSON recipe with its own settings section and the same
            // certificate rule.
            services.AddHttpClient("WBK", (provider, cfg) =>
            {
                var settings = provider.GetRequiredService<ConfigurationSettings>();

                cfg.BaseAddress = new Uri(settings.WBK.BaseUrl);
                cfg.DefaultRequestHeaders.Accept.Clear();
                cfg.DefaultRequestHeaders.Add(HeaderNames.Accept, "application/json");
                cfg.Timeout = TimeSpan.FromSeconds(60);
            })
            .ConfigurePrimaryHttpMessageHandler(() =>
            {
                return new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; }
                };
            });

            services.AddHttpClient("PrireNo", (provider, cfg) =>
            {
                var settings = provider.GetRequiredService<ConfigurationSettings>();

                cfg.BaseAddress = new Uri(settings.PrireNo.BaseUrl);
                cfg.DefaultRequestHeaders.Accept.Clear();
                cfg.DefaultRequestHeaders.Add(HeaderNames.Accept, "application/json");
                cfg.Timeout = TimeSpan.FromSeconds(60);
            })
            .ConfigurePrimaryHttpMessageHandler(() =>
            {
                return new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; }
                };
            });

            services.AddHttpClient("Absher", (provider, cfg) =>
            {
                var settings = provider.GetRequiredService<ConfigurationSettings>();

                // This block reads EndPointUrl rather than BaseUrl, so its settings key differs
                // from its neighbours.
                cfg.BaseAddress = new Uri(settings.AbsherConfig.EndPointUrl);
                cfg.DefaultRequestHeaders.Accept.Clear();
                cfg.DefaultRequestHeaders.Add(HeaderNames.Accept, "application/json");
                cfg.Timeout = TimeSpan.FromSeconds(60);
            })
            .ConfigurePrimaryHttpMessageHandler(() =>
            {
                return new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; }
                };
            });

            // Another instance of the shared JSON recipe, reading BaseUrl from its own section.
            services.AddHttpClient("ITG", (provider, cfg) =>
            {
                var settings = provider.GetRequiredService<ConfigurationSettings>();

                cfg.BaseAddress = new Uri(settings.ITG.BaseUrl);
                cfg.DefaultRequestHeaders.Accept.Clear();
                cfg.DefaultRequestHeaders.Add(HeaderNames.Accept, "application/json");
                cfg.Timeout = TimeSpan.FromSeconds(60);
            })
            .ConfigurePrimaryHttpMessageHandler(() =>
            {
                return new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; }
                };
            });

            // Uses a third URL key from the same section as the earlier JSON client and also sends
            // an Authorization header on every request.
            services.AddHttpClient("ActivateSematiClient", (provider, cfg) =>
            {
                var settings = provider.GetRequiredService<ConfigurationSettings>();

                cfg.BaseAddress = new Uri(settings.Semati.SematiBaseUrl);
                cfg.DefaultRequestHeaders.Accept.Clear();
                // Adding the raw value sends the configured token exactly as stored, with no
                // scheme put in front. The stored value must already carry any scheme the server
                // expects, unlike the last client in this method, which builds a Bearer header.
                cfg.DefaultRequestHeaders.Add(HeaderNames.Authorization, settings.Semati.ClientActivationToken);
                cfg.DefaultRequestHeaders.Add(HeaderNames.Accept, "application/json");
                cfg.Timeout = TimeSpan.FromSeconds(60);
            })
            .ConfigurePrimaryHttpMessageHandler(() =>
            {
                return new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; }
                };
            });

            // Identical to the previous client except for the base URL key, so both send the same
            // activation token.
            services.AddHttpClient("ActivateSematiGatewayClient", (provider, cfg) =>
            {
                var settings = provider.GetRequiredService<ConfigurationSettings>();

                cfg.BaseAddress = new Uri(settings.Semati.SematiGatewayBaseUrl);
                cfg.DefaultRequestHeaders.Accept.Clear();
                cfg.DefaultRequestHeaders.Add(HeaderNames.Authorization, settings.Semati.ClientActivationToken);
                cfg.DefaultRequestHeaders.Add(HeaderNames.Accept, "application/json");
                cfg.Timeout = TimeSpan.FromSeconds(60);
            })
            .ConfigurePrimaryHttpMessageHandler(() =>
            {
                return new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; }
                };
            });

            // No primary handler is configured for this client or the next, so both use the
            // factory's default handler and its default certificate validation, and neither sets
            // an Accept header.
            services.AddHttpClient("OTO", (provider, cfg) =>
            {
                var settings = provider.GetRequiredService<ConfigurationSettings>();

                cfg.BaseAddress = new Uri(settings.OTO.Url);
                cfg.Timeout = TimeSpan.FromSeconds(60);
            });

            services.AddHttpClient("PayFort", (provider, cfg) =>
            {
                var settings = provider.GetRequiredService<ConfigurationSettings>();

                cfg.BaseAddress = new Uri(settings.PayFortConfig.ApiUrl);
                cfg.Timeout = TimeSpan.FromSeconds(60);
            });

            // This client and the next differ from the rest in three ways: they send Connection:
            // keep-alive, they allow 10 minutes per request, and they restrict which TLS versions
            // the handler may negotiate.
            services.AddHttpClient("Etisal", (provider, cfg) =>
            {
                var settings = provider.GetRequiredService<ConfigurationSettings>();

                cfg.BaseAddress = new Uri(settings.EtisalTroubleTickets.URL);
                cfg.DefaultRequestHeaders.Accept.Clear();
                cfg.DefaultRequestHeaders.Add(HeaderNames.Accept, "application/json");
                cfg.DefaultRequestHeaders.Add(HeaderNames.Connection, "keep-alive");
                // This limit is ten times the 60 seconds used elsewhere, so one slow call here can
                // hold its caller for up to 10 minutes before TaskCanceledException.
                cfg.Timeout = TimeSpan.FromMinutes(10);
            })
            .ConfigurePrimaryHttpMessageHandler(() =>
            {
                // SslProtocols limits the handshake to the three listed versions. If the server
                // accepts none of them, the handshake fails and the request throws before anything
                // is sent.
                return new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; },
                    SslProtocols = SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12
                };
            });

            // Same header, timeout and handler setup as the previous client, but read from a
            // separate settings section, so the two can target different endpoints.
            services.AddHttpClient("EtisalOld", (provider, cfg) =>
            {
                var settings = provider.GetRequiredService<ConfigurationSettings>();

                cfg.BaseAddress = new Uri(settings.EtisalTroubleTicketsOld.URL);
                cfg.DefaultRequestHeaders.Accept.Clear();
                cfg.DefaultRequestHeaders.Add(HeaderNames.Accept, "application/json");
                cfg.DefaultRequestHeaders.Add(HeaderNames.Connection, "keep-alive");
                cfg.Timeout = TimeSpan.FromMinutes(10);
            })
            .ConfigurePrimaryHttpMessageHandler(() =>
            {
                return new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; },
                    SslProtocols = SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12
                };
            });

            // Accepts any media type and authenticates through the typed Authorization property
            // instead of a raw header.
            services.AddHttpClient("Adjust", (provider, cfg) =>
            {
                var settings = provider.GetRequiredService<ConfigurationSettings>();

                cfg.BaseAddress = new Uri(settings.Adjust.BaseUrl);
                cfg.DefaultRequestHeaders.Accept.Clear();
                cfg.DefaultRequestHeaders.Add(HeaderNames.Accept, "*/*");
                // AuthenticationHeaderValue joins scheme and parameter with a space, so a token
                // "abc" is sent as "Bearer abc". The ?? keeps a missing token from being passed as
                // null.
                cfg.DefaultRequestHeaders.Authorization =
                    new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", settings.Adjust.BearerToken ?? "");
                cfg.Timeout = TimeSpan.FromSeconds(60);
            })
            .ConfigurePrimaryHttpMessageHandler(() =>
            {
                return new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; }
                };
            });

            // Returning the collection lets startup code chain further registrations after this
            // call.
            return services;
        }
    }
}

/*
 * Sets up one shared test environment: a database with a unique name built from the schema script,
 * the program's services, and the hosted background services, all started. The services are wired
 * to configuration that points outbound HTTP and SMPP settings at in-process services. The
 * constructor runs these steps in order, because the overrides need the new connection string and
 * the in-process addresses before AddBackEnd builds the provider. Tests take services through
 * Scope, ReceivedMail polls for sent mail, and Dispose tears everything down and drops the
 * database.
 */
using System;
using System.Threading;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using MySqlConnector;
using TorroRex.API;
using TorroRex.StandIns;
using Xunit;

namespace TorroRex.Tests
{
    // The program's composition on a fresh MariaDB database made from schema.sql.
    public class BackEndFixture : IDisposable
    {
        /// <summary>
        /// Only ReceivedMail reads this directory; if it does not exist yet, that counts as no mail
        /// yet.
        /// </summary>
        public const string MailDir = "/tmp/torrorex-mail/new";

        // The first message the SMTP server kept that holds the marker, waiting up to five seconds for it.
        public static string ReceivedMail(string marker)
        {
            // Fifty tries with 100 ms pauses make the five-second wait; on timeout the result is
            // null, which callers assert against.
            for (var i = 0; i < 50; i++)
            {
                // Each file is matched as written and again with quoted-printable soft line breaks
                // removed (an equals sign at a line end), so a marker split across encoded lines
                // is still found.
                var found = Directory.Exists(MailDir) ? Directory.GetFiles(MailDir).Select(File.ReadAllText).FirstOrDefault(m => m.Contains(marker) || Regex.Replace(m, "=\r?\n", "").Contains(marker)) : null;
                if (found != null)
                {
                    return found;
                }
                Task.Delay(100).Wait();
            }
            return null;
        }

        private readonly string _serverConnection;
        /// <summary>
        /// Twelve hex digits of a hyphen-free GUID, giving a name such as
        /// torrorex_test_3f9a0c1b2d4e, so each fixture instance gets its own database.
        /// </summary>
        private readonly string _database = "torrorex_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public WebApplication StandIns { get; }
        public IConfigurationRoot Configuration { get; }
        public ServiceProvider Services { get; }

        public BackEndFixture()
        {
            var settings = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json")
                .Build();
            // With the database emptied, the string reaches only the server; Run uses it for
            // CREATE and DROP, and the same builder is then pointed at the new database for the
            // program.
            var connection = new MySqlConnectionStringBuilder(settings["ConnectionStrings:DefaultConnection"]) { Database = "" };
            _serverConnection = connection.ConnectionString;
            connection.Database = _database;

            Run($"CREATE DATABASE `{_database}`");
            // Prefixing USE sends the script's unqualified statements into the new database, since
            // Run's connection has no database selected.
            Run($"USE `{_database}`;\n" + File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Database", "schema.sql")));

            // The stand-ins run in-process on a free loopback port; every setting that points at them follows.
            (StandIns, var standInsUrl) = StandInApp.Start();
            // Null values belong to configuration sections and are skipped; each matching value
            // keeps its trailing path and swaps its base, so a value ending in /x becomes the
            // in-process URL followed by /x.
            var overrides = settings.AsEnumerable()
                .Where(s => s.Value != null && s.Value.StartsWith("http://127.0.0.1:5090"))
                .ToDictionary(s => s.Key, s => standInsUrl + s.Value.Substring("http://127.0.0.1:5090".Length));
            overrides["ConnectionStrings:DefaultConnection"] = connection.ConnectionString;
            // Both SMPP port settings point at the one in-process SMSC.
            var smscPort = SmscStandIn.Start().ToString();
            overrides["Smpp:Port"] = smscPort;
            overrides["mobily_Smpp:Port"] = smscPort;
            // The in-memory overrides are added last, so they win over appsettings.json for the
            // same key.
            Configuration = new ConfigurationBuilder()
                .AddConfiguration(settings)
                .AddInMemoryCollection(overrides)
                .Build();
            Services = new ServiceCollection().AddBackEnd(Configuration).BuildServiceProvider();
            // Started as the program's host starts them: the background job server runs enqueued jobs.
            foreach (var hosted in Services.GetServices<IHostedService>())
            {
                // The blocking wait is needed because a constructor cannot await.
                hosted.StartAsync(CancellationToken.None).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Callers dispose the scope; each test gets fresh scoped services on top of the shared
        /// provider.
        /// </summary>
        public IServiceScope Scope()
        {
            return Services.CreateScope();
        }

        private void Run(string sql)
        {
            using var connection = new MySqlConnection(_serverConnection);
            connection.Open();
            using var command = new MySqlCommand(sql, connection);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// The database is dropped last, after the services and the in-process app are stopped; IF
        /// EXISTS lets the drop pass when the database is already gone.
        /// </summary>
        public void Dispose()
        {
            Services.Dispose();
            StandIns.StopAsync().GetAwaiter().GetResult();
            Run($"DROP DATABASE IF EXISTS `{_database}`");
        }
    }

    /// <summary>
    /// xUnit builds a single BackEndFixture for every class marked with the BackEnd collection and
    /// runs those classes one after another, not in parallel.
    /// </summary>
    [CollectionDefinition("BackEnd")]
    public class BackEndCollection : ICollectionFixture<BackEndFixture>
    {
    }
}

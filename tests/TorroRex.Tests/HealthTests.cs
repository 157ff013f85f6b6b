/*
 * Runs the health service against the shared BackEndFixture. The first test expects a full check
 * to report every service, including the database, as healthy, and expects no mail while all are
 * healthy. It then expects a mail with a red status line, sent to the health recipients, once an
 * unhealthy result is reported. The second test expects two calls to CheckAndReschedule to leave
 * exactly one scheduled Hangfire job.
 */
using System.Linq;
using System.Threading.Tasks;
using Hangfire;
using MySqlConnector;
using TorroRex.Entities.API.Models.HealthCheck;
using TorroRex.Services.Base;
using Xunit;

namespace TorroRex.Tests
{
    /// <summary>
    /// Joining the BackEnd xUnit collection gives these tests the one shared BackEndFixture and
    /// keeps them from running in parallel with other tests in that collection.
    /// </summary>
    [Collection("BackEnd")]
    public class HealthTests
    {
        private readonly BackEndFixture _fixture;

        public HealthTests(BackEndFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task TheChecksAreAnsweredAndReportedByMail()
        {
            using var scope = _fixture.Scope();
            var health = scope.ServiceProvider.GetHealthService();

            var response = await health.CheckServiceHealth();
            Assert.Equal("Healthy", response.Health);
            Assert.Equal("Healthy", response.Services["Database"]);

            // All healthy: nothing to report.
            await health.CheckHealthAndReport();
            // Received mail is looked up by the database name parsed from the configured
            // connection string. The same name is passed as the detail of the unhealthy result
            // below and is expected right after the red status.
            var database = new MySqlConnectionStringBuilder(_fixture.Configuration["ConnectionStrings:DefaultConnection"]).Database;
            Assert.Null(BackEndFixture.ReceivedMail(database));

            await health.SendHealthReportMail(new ServiceHealthCheckResult("Database", "Unhealthy", database, null));
            var mail = BackEndFixture.ReceivedMail(database);
            Assert.NotNull(mail);
            Assert.Contains("X-RcptTo: health-employees@torrorex.local", mail);
            Assert.Contains("Important | Services Report at", mail);
            Assert.Contains("Service Name : Database Status : <b style=\"color:red; \"> Unhealthy </b>" + database, OrdersTests.Decoded(mail));
        }

        [Fact]
        public async Task TheRecheckIsScheduledOnce()
        {
            using var scope = _fixture.Scope();
            var health = scope.ServiceProvider.GetHealthService();

            await health.CheckAndReschedule();
            await health.CheckAndReschedule();

            // Up to 1000 scheduled jobs are read from the current storage and filtered by method
            // name. The second call must not add another, so exactly one is expected.
            var scheduled = JobStorage.Current.GetMonitoringApi().ScheduledJobs(0, 1000).Where(j => j.Value.Job.Method.Name == "CheckAndReschedule");
            Assert.Single(scheduled);
        }
    }
}

/*
 * Health checking: a one-shot check that returns a HealthCheckResponse, check-and-report and
 * check-and-reschedule runs, and report mails for either one result or a list of results.
 */
using TorroRex.Entities.API.Models.HealthCheck;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IHealthService
    {
        Task<HealthCheckResponse> CheckServiceHealth();

        Task CheckAndReschedule();

        Task CheckHealthAndReport();
        Task SendHealthReportMail(List<ServiceHealthCheckResult> keys);
        Task SendHealthReportMail(ServiceHealthCheckResult serviceHealthCheckResult);
    }
}

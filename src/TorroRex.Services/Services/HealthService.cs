/*
 * Runs the registered health checks and reports the results in three ways: a per-check status map
 * for callers, a self-rescheduling Hangfire job, and email alerts for checks that are not healthy.
 * CheckHealthAndReport collects every non-Healthy entry and passes the list to
 * SendHealthReportMail, which logs it, builds an HTML body and sends it through the email
 * strategy. A static timestamp shared by all instances records the last all-clear. Once that
 * timestamp is older than the configured number of hours, managers are added to the recipients.
 */
using Hangfire;
using Hangfire.Storage;
using Hangfire.Storage.Monitoring;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Configuration;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.API.Models.HealthCheck;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Strategies.Email;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using HealthCheckResponse = TorroRex.Entities.API.Models.HealthCheck.HealthCheckResponse;

namespace TorroRex.Services.Services
{
    public class HealthService : IHealthService
    {

        #region Declarations    

        /// <summary>
        /// The rescheduling scan reads scheduled jobs in pages of 50 until it reaches position
        /// 1000, so it makes at most 20 calls and never sees jobs beyond that position.
        /// </summary>
        private const int TotalJobsToCheck = 1000, JobsToCheckAtOnce = 50;

        private readonly HealthCheckService _healthCheckService;
        private readonly IEmailSendingStrategy<CheckHealthReportEmailData> _emailStrategy;
        private readonly ILogger<HealthService> _logger;
        private readonly PrometheusConfig _prometheusConfig;
        private readonly ConfigurationSettings _config;
        private string ServerName;
        /// <summary>
        /// This field is static, so every instance shares one escalation clock. It starts when the
        /// type is first used and is reset only when an empty list is reported.
        /// </summary>
        private static DateTime LastReportsTime = DateTime.Now;
        #endregion


        #region Constructors

        public HealthService(HealthCheckService healthCheckService, IServiceProvider services)
        {
            _healthCheckService = healthCheckService;
            _config = services.GetService<ConfigurationSettings>();
            _prometheusConfig = services.GetConfig().PrometheusConfig;
            _emailStrategy = services.GetCheckHealthReportEmailStrategy();
            _logger = services.GetRequiredService<ILogger<HealthService>>();
            var host = Dns.GetHostEntry(Dns.GetHostName());
            // ServerName is the host's first IPv4 address. If the host has none it is null, and
            // the log prefixes then show empty brackets.
            ServerName = host.AddressList.FirstOrDefault(x => x.AddressFamily == AddressFamily.InterNetwork)?.ToString();

        }

        #endregion


        #region Public Methods
        public async Task CheckAndReschedule()
        {
            // The report is discarded here; this call only makes the registered checks run.
            await _healthCheckService.CheckHealthAsync();
            var monitor = JobStorage.Current.GetMonitoringApi();
            for (var i = 0; i < TotalJobsToCheck; i += JobsToCheckAtOnce)
            {
                // Any scheduled job whose method name contains this method's name counts as a
                // match. Returning here keeps at most one pending copy queued.
                if (monitor.ScheduledJobs(i, JobsToCheckAtOnce).Exists(x => x.Value.Job.Method.Name.Contains(nameof(CheckAndReschedule))))
                {
                    return;
                }
            }
            // When no copy is already queued, the job queues itself again after the configured
            // interval.
            BackgroundJob.Schedule(() => CheckAndReschedule(), _prometheusConfig.ScheduleInterval);
        }

        public async Task<HealthCheckResponse> CheckServiceHealth()
        {
            var healthReport = await _healthCheckService.CheckHealthAsync();
            var response = new HealthCheckResponse();
            response.Health = healthReport.Status.ToString();
            var keys = healthReport.Entries.Keys;
            // The map is keyed by check name. Each value is the HealthStatus name, such as
            // Healthy, Degraded or Unhealthy.
            foreach (string key in keys)
            {
                response.Services.Add(key, healthReport.Entries[key].Status.ToString());
            }
            return response;
        }
        public async Task CheckHealthAndReport()
        {
            try
            {
                _logger.LogInformation($"[ HealthCheck ] [{ServerName}] | Start Health Check....");

                var healthReport = await _healthCheckService.CheckHealthAsync();

                var unHealthyServices = new List<ServiceHealthCheckResult>();
                var keys = healthReport.Entries.Keys;
                foreach (string key in keys)
                {
                    HealthReportEntry value = healthReport.Entries[key];
                    var healthStatus = value.Status.ToString();

                    // Degraded counts as unhealthy here, so it also triggers a mail.
                    if (value.Status != HealthStatus.Healthy)
                        unHealthyServices.Add(new ServiceHealthCheckResult(key, healthStatus, value.Description, value.Data));
                }
                // This is called even with an empty list, because the empty case is what resets
                // the escalation clock.
                await SendHealthReportMail(unHealthyServices);
                _logger.LogInformation($"[ HealthCheck ] [{ServerName}] | End Health Check....");
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a failing run never throws to its
                // caller.
                _logger.LogError(ex, $"[ HealthCheck ] [{ServerName}] | Failed to Health Check.");
            }
        }


        public Task SendHealthReportMail(ServiceHealthCheckResult serviceHealthCheckResult)
        {
            return SendHealthReportMail(new List<ServiceHealthCheckResult>() { serviceHealthCheckResult });
        }

        public async Task SendHealthReportMail(List<ServiceHealthCheckResult> keys)
        {

            // An empty list means all checks passed: the clock is reset and no mail is sent.
            if (keys.Count <= 0)
            {
                LastReportsTime = DateTime.Now;
                return;
            }
            var keysList = string.Join(',', keys.Select(x => x.ServerName));
            // The status is compared as a string, and anything other than Healthy is shown in red.
            // A Data entry keyed "data" is appended as the total number.
            var keysMessage = string.Join(' ', keys.Select(key => "<p>"
                    + "Service Name : " + key.ServerName
                    + " Status : " + (key.Status.ToString() != "Healthy" ? "<b style=\"color:red; \"> Unhealthy </b>" : "<b> Healthy </b> \" : ")
                    + key.Description
                    + " With Total Number : " + (key.Data != null && key.Data.ContainsKey("data") ? key.Data["data"].ToString() : "")
                    + "</p>"));


            try
            {
                _logger.LogError($"[ HealthCheck ] [{ServerName}] | Important | {keysList} is Down at {_config.General.Environment} Environment.");

                //if services are down for a certian time 
                string mails = _prometheusConfig.EmployeesReportMails;
                // For example, with a threshold of 4 hours and the last all-clear 5 hours ago, 5
                // >= 4, so the manager addresses are appended. Sending does not reset the clock,
                // so later reports keep escalating until an all-clear.
                if ((DateTime.Now - LastReportsTime).TotalHours >= _prometheusConfig.EscalateMangersAfterHours)
                {
                    mails += ',' + _prometheusConfig.MangersReportMails;
                }
                // The client only carries the support address; the actual recipients come from the
                // comma-split list passed to Send.
                var client = new Client() { Email = _prometheusConfig.SupportEmployeeReportMail };
                _logger.LogError($"[ HealthCheck ] [{ServerName}] | Important | {keysList} send Mail to {mails}.");

                await _emailStrategy.Send(ServiceLanguage.English,
                    new CheckHealthReportEmailData
                    {
                        Client = client,
                        Title = $"[ HealthCheck ] [{ServerName}] | Important | Services Report at {_config.General.Environment} Environment.",
                        Direction = $"<p> Dears ,</p> <p> please Check the {keysMessage} </p> at {_config.General.Environment} Environment on Server : {ServerName} ."
                    }, mails.Split(','));
            }
            catch (Exception ex)
            {
                // Send failures are logged as critical and not rethrown.
                _logger.LogCritical(ex, $"[ HealthCheck ] [{ServerName}] | Important | {keysList} Service : Failed to Send Email.");
            }
        }
        #endregion
    }
}

/*
 * Builds the SIM orders report as an Excel workbook and emails it to the address stored in global
 * settings. SendSimOrderReportEmail reads the report rows from the order repository and wraps each
 * one in an export model. It writes the exported bytes into an in-memory stream and passes that
 * stream to the email strategy as the attachment. When no report email setting exists, nothing is
 * sent and a warning is logged. Any exception is logged rather than rethrown.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.API.Models.OrderModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Exporting.Contracts;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Strategies.Email;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Reports
{
    /// <summary>
    /// Provides reports services 
    /// </summary>
    /// <seealso cref="TorroRex.Services.Base.BaseService" />
    /// <seealso cref="TorroRex.Services.Services.Contracts.IReportService" />
    public class ReportService : BaseService, IReportService
    {
        /// <summary>
        /// Used as the sheet name passed to the exporter and, with ".xlsx" appended, as the
        /// attachment file name.
        /// </summary>
        private const string REPORT_NAME = "SIM ORDERS";
        private readonly IOtoOrderRepository _otoOrderRepository;
        private readonly IExcelExportService _excelExportService;
        private readonly IGlobalSettingsService _globalSettingsService;
        private readonly IEmailSendingStrategy<SimOrderReportEmailData> _emailSendingStrategy;
        private readonly ILogger<ReportService> _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportService" /> class.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        public ReportService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _otoOrderRepository = serviceProvider.GetOtoOrderRepository();
            _excelExportService = serviceProvider.GetExcelExportService();
            _globalSettingsService = serviceProvider.GetGlobalSettingsService();
            _emailSendingStrategy = serviceProvider.GetSimOrderReportStrategy();
            _logger = serviceProvider.GetRequiredService<ILogger<ReportService>>();
        }

        /// <summary>
        /// Sends the sim order report email.
        /// This method will be invoked by the Hangfire Engin with a schedule.
        /// </summary>
        /// <returns></returns>
        public async Task SendSimOrderReportEmail()
        {
            // Declared outside the try so the catch can log the recipient. It stays null when the
            // failure comes before the setting is found, so the error log then shows an empty
            // report name and address.
            SimOrderReportEmailData emailData = null;
            try
            {
                IEnumerable<SimOrderReportView> result = await _otoOrderRepository.GetSimOrderReportView();
                // ToList materialises all view rows as OrderReportXlsModel instances before the
                // exporter turns them into a byte array.
                var resultBytes = _excelExportService.Export(REPORT_NAME, result.Select(x => new OrderReportXlsModel(x)).ToList());

                // The stream is disposed when this block ends, so the awaited send below must
                // complete inside it while the attachment can still be read.
                using (var resultStream = new MemoryStream())
                {
                    await resultStream.WriteAsync(resultBytes);
                    // Writing leaves the position at the end of the data. Rewinding lets the email
                    // strategy read the attachment from its first byte.
                    resultStream.Seek(0, SeekOrigin.Begin);

                    // Settings are read only after the export, so the report is built even when no
                    // recipient is configured.
                    var settings = await _globalSettingsService.GetSettings();

                    if (settings.ContainsKey(SettingsType.SimOrderReportEmail))
                    {
                        emailData = new SimOrderReportEmailData
                        {
                            Client = new Client
                            {
                                Email = settings[SettingsType.SimOrderReportEmail]
                            },
                            ReportName = $"{REPORT_NAME}.xlsx",
                            Report = resultStream
                        };

                        // The email is always sent in English, whoever the recipient is.
                        await _emailSendingStrategy.Send(ServiceLanguage.English, emailData);

                        _logger.LogInformation($"The Sim order report {emailData.ReportName} was sent to {emailData.Client.Email}.");
                    }
                    else
                    {
                        _logger.LogWarning($"The Sim order report  was not sent. No setting for report email was found.");
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the scheduled caller sees success and this log
                // entry is the only record of the failure.
                _logger.LogError(ex, $"The sim order report {emailData?.ReportName} was not sent to {emailData?.Client?.Email}.");
            }
        }
    }
}

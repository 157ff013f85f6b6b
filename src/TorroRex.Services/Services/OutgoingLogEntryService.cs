/*
 * Stores outgoing request and response log entries through the repository, but only while the
 * general configuration switch for logging them is on. Failures are caught and written to the
 * logger with the entry serialized as JSON, so a failed log never reaches the caller.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common;
using TorroRex.Entities.Database;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Text.Json;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class OutgoingLogEntryService : BaseService, IoutgoingLogEntryService
	{
		protected readonly IOutgoingLogEntryRepository _outgoingLogEntryRepository;
		private readonly ILogger<OutgoingLogEntryService> _logger;

		public OutgoingLogEntryService(IServiceProvider serviceProvider) : base(serviceProvider)
		{
			_outgoingLogEntryRepository = serviceProvider.GetRequiredService<IOutgoingLogEntryRepository>();
			_logger = serviceProvider.GetRequiredService<ILogger<OutgoingLogEntryService>>();
		}

		public async Task Add(OutgoingLogEntry logEntry)
		{
			try
			{
				// The switch is read on every call, so a configuration change affects the next
				// entry without recreating the service.
				if (_config.General.EnableLogOutgoingRequestsAndResponses) await _outgoingLogEntryRepository.Add(logEntry);
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, "Error occurred while logging outgoing log entry : {LogEntry} ", JsonSerializer.Serialize(logEntry));
			}
		}
	}
}

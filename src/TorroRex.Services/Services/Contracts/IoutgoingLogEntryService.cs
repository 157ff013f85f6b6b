/*
 * A contract with a single asynchronous call that stores one outgoing log entry.
 */
using TorroRex.Common;
using TorroRex.Entities.Database;
using System;
using System.Text.Json;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IoutgoingLogEntryService
    {
        Task Add(OutgoingLogEntry logEntry);
    }
}

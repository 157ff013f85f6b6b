/*
 * Holds one service's health result: the server name, status, description and a read-only data
 * map. The constructor takes all four as given, with no checks, and each stays settable
 * afterwards.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.HealthCheck
{
    public class ServiceHealthCheckResult
    {
        public ServiceHealthCheckResult(string serverName, string status, string description, IReadOnlyDictionary<string, object> data)
        {
            ServerName = serverName;
            Status = status;
            Description = description;
            Data = data;
        }

        public string ServerName { get; set; }
        public string Status { get; set; }
        public string Description { get; set; }
        public IReadOnlyDictionary<string, object> Data { get; set; }
    }
}

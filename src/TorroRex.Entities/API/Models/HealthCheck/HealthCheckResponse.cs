/*
 * Holds an overall health text and a map from service name to status text. The map starts empty,
 * never null.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.HealthCheck
{
    public class HealthCheckResponse
    {
        public string Health { get; set; }
        public Dictionary<string, string> Services { get; set; } = new Dictionary<string, string>();
    }
}

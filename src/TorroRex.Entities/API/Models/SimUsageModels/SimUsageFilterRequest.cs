/*
 * Filters usage for a number by an optional start time and end time.
 */
using System;

namespace TorroRex.Entities.API.Models.SimUsageModels
{
    public class SimUsageFilterRequest
    {
        public string MSISDN { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
    }
}

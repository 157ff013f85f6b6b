/*
 * Holds one usage category's total and its log entries; the log starts empty.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.SimUsageModels
{
    public class UsageCategory
    {
        public double TotalUsage { get; set; }
        public List<UsageDetails> Log { get; set; } = new List<UsageDetails>();
    }
}

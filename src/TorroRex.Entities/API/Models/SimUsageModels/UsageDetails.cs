/*
 * Holds one usage log entry: an id and a time, both as text.
 */
namespace TorroRex.Entities.API.Models.SimUsageModels
{
    public class UsageDetails
    {
        public string Id { get; set; }
        public string Time { get; set; }
    }
}

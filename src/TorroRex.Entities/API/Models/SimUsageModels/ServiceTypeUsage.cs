/*
 * Totals usage for one service type, together with its measurement unit code.
 */
namespace TorroRex.Entities.API.Models.SimUsageModels
{
    public class ServiceTypeUsage
    {
        public int ServiceType { get; set; }
        public long TotalUsage { get; set; }
        public int MeasurementUnit { get; set; }
    }
}

/*
 * Plain key and value string pair for a report type.
 */
namespace TorroRex.Entities.API.Models.EtisalModels.GetTTByID
{
    public class ReportTypes
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}

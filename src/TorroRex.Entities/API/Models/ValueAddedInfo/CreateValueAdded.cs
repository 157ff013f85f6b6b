/*
 * Input for a value-added entry: its service type and English and Arabic information text.
 */
namespace TorroRex.Entities.API.Models.ValueAddedInfo
{
    public class CreateValueAdded
    {
        public TorroRex.Entities.Enums.ValueAddedType ServiceType { get; set; }
        public string InformationEn { get; set; }
        public string InformationAr { get; set; }
    }
}

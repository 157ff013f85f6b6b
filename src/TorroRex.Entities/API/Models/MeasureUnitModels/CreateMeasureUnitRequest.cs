/*
 * Fields for creating a measure unit: a unit code plus three name strings, two of them English and
 * Arabic.
 */
namespace TorroRex.Entities.API.Models.MeasureUnitModels
{
    public class CreateMeasureUnitRequest
    {
        public string UnitCode { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public string HuaweiUnitName { get; set; }
    }
}

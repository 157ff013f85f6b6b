/*
 * A unit of measure: a code, names in English and Arabic, and a HuaweiUnitName kept alongside.
 */
namespace TorroRex.Entities.Database.Models
{
    public class MeasureUnit
    {
        public int Id { get; set; }
        public string UnitCode { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public string HuaweiUnitName { get; set; }
    }
}

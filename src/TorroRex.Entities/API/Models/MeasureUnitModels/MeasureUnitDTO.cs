/*
 * Read model for a MeasureUnit entity; the constructor copies the id, code and every name field
 * one to one with no language selection, and reads the entity directly, so a null argument throws
 * NullReferenceException.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.MeasureUnitModels
{
    public class MeasureUnitDTO
    {
        public int Id { get; set; }
        public string UnitCode { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public string HuaweiUnitName { get; set; }

        public MeasureUnitDTO(MeasureUnit measureUnit)
        {
            Id = measureUnit.Id;
            UnitCode = measureUnit.UnitCode;
            NameEN = measureUnit.NameEN;
            NameAR = measureUnit.NameAR;
            HuaweiUnitName = measureUnit.HuaweiUnitName;
        }
    }
}

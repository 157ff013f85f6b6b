/*
 * Mirrors an Operator entity's id, both names, Huawei id and roaming flag; the empty constructor
 * leaves every field at its default for later filling, the other copies from an entity.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.OperatorModels
{
    public class OperatorData
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public string HuaweiId { get; set; }
        public bool IsRoaming { get; set; }

        public OperatorData()
        {
        }

        public OperatorData(Operator e)
        {
            Id = e.Id;
            NameEN = e.NameEN;
            NameAR = e.NameAR;
            HuaweiId = e.HuaweiId;
            IsRoaming = e.IsRoaming;
        }
    }
}

/*
 * Carries the id, English and Arabic names, Huawei id and roaming flag for an operator.
 */
namespace TorroRex.Entities.API.Models.OperatorModels
{
    public class OperatorRequest
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public string HuaweiId { get; set; }
        public bool IsRoaming { get; set; }
    }
}

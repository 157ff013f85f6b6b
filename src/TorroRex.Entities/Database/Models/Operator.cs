/*
 * An operator with Arabic and English names, a HuaweiId string, and IsRoaming and IsDeleted flags.
 */
namespace TorroRex.Entities.Database.Models
{
    public class Operator
    {
        public int Id { get; set; }
        public string NameAR { get; set; }
        public string NameEN { get; set; }
        public string HuaweiId { get; set; }
        public bool IsRoaming { get; set; }
        public bool IsDeleted { get; set; }
    }
}

/*
 * A service type with a text type id, English and Arabic names, and a numeric category.
 */
namespace TorroRex.Entities.Database.Models
{
    public class ServiceType
    {
        public int Id { get; set; }
        public string TypeId { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public int Category { get; set; }
    }
}

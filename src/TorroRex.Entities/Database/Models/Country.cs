/*
 * Country with English and Arabic names, a GCC flag and a soft-delete flag.
 */
namespace TorroRex.Entities.Database.Models
{
    public class Country
    {
        public int Id { get; set; }
        public string NameAR { get; set; }
        public string NameEN { get; set; }
        public bool IsGCCCountry { get; set; }
        public bool IsDeleted { get; set; }
    }
}

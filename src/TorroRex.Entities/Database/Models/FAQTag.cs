/*
 * An FAQ tag with its English and Arabic names.
 */
namespace TorroRex.Entities.Database.Models
{
    public class FAQTag
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
    }
}

/*
 * A popup identified by a string Key, with titles and descriptions in English and Arabic and an
 * IsActive flag.
 */
namespace TorroRex.Entities.Database.Models
{
    public class PopUp
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string TitleEN { get; set; }
        public string TitleAR { get; set; }
        public string DescriptionEN { get; set; }
        public string DescriptionAR { get; set; }
        public bool IsActive { get; set; }
    }
}

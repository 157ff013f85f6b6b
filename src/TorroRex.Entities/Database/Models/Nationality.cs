/*
 * A nationality with two pairs of Arabic and English names (NameAR/NameEN and
 * ArabicName/EnglishName) and two separate integer codes.
 */
namespace TorroRex.Entities.Database.Models
{
    public class Nationality
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public int SematiNationalityId { get; set; }

        public string ArabicName { get; set; }
        public string EnglishName { get; set; }
        public int CodeHuawei { get; set; }
    }
}

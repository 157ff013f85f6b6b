/*
 * Country dialing code with English and Arabic names.
 */
namespace TorroRex.Entities.Database.Models
{
    public class CountryCode
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
    }
}

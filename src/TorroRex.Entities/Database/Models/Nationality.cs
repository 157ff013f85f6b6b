namespace TorroRex.Entities.Database.Models
{
    public class Nationality
    {
        public int SematiNationalityId { get; set; }
    }
}

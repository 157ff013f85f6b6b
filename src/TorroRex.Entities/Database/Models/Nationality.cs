namespace TorroRex.Entities.Database.Models
{
    public class Nationality
    {
        public int Id { get; set; }
        public int SematiNationalityId { get; set; }
    }
}

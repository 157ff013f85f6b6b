namespace TorroRex.Entities.Database.Models
{
    public class Benefit
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public bool IsActive { get; set; }
    }
}

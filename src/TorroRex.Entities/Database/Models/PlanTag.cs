namespace TorroRex.Entities.Database.Models
{
    public class PlanTag
    {
        public int Id { get; set; }
    }
}

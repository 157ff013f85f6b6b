namespace TorroRex.Entities.Database.Models
{
    public class PrimaryPlan
    {
        public int Id { get; set; }
        public TorroRex.Entities.Enums.NumberTiers DefaultVanityLevel { get; set; }
    }
}

namespace TorroRex.Entities.Database.Models
{
    public class ExtraSimOtoOrder
    {
        public int Id { get; set; }
        public int OtoOrderId { get; set; }
        public decimal? Price { get; set; }
    }
}
